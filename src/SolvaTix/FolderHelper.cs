using System;
using System.IO;
using SymeMex;

namespace SolvaTix
{
    /// <summary>
    /// The folders of the logged-in user (Users/&lt;folder&gt;/...) and the files that describe a
    /// survey folder (version, name, paused state).
    /// </summary>
    public static class FolderHelper
    {
        public static string CustomerFolder
        {
            get { return Path.Combine(AppData.DataFolder, Constants.USERS_FOLDER, CyveNex.UsersData.Instance.LoggedInUserFolder); }
        }

        public static string SurveyFolder
        {
            get { return Path.Combine(CustomerFolder, Constants.SURVEYS_FOLDER); }
        }

        public static string PartialsFolder
        {
            get { return Path.Combine(CustomerFolder, Constants.PARTIALS_FOLDER); }
        }

        public static string ResponsesFolder
        {
            get { return Path.Combine(CustomerFolder, Constants.RESULTS_FOLDER); }
        }

        public static string DownloadFolder
        {
            get { return Path.Combine(CustomerFolder, Constants.DOWNLOAD_FOLDER); }
        }

        public static void SetupUserFolders()
        {
            Directory.CreateDirectory(SurveyFolder);
            Directory.CreateDirectory(PartialsFolder);
            Directory.CreateDirectory(ResponsesFolder);
            Directory.CreateDirectory(DownloadFolder);
        }

        /// <summary>
        /// The folder the demo surveys are copied to; each demo survey is a sub-folder named after
        /// its file.
        /// </summary>
        public static string GetDemoSurveyFolder()
        {
            return Path.Combine(AppData.DataFolder, "DemoSurveys");
        }

        public static bool VersionExists(string folder)
        {
            return File.Exists(Path.Combine(folder, Constants.VERSION_FILE));
        }

        public static string Version(string folder)
        {
            return ReadFile(folder, Constants.VERSION_FILE);
        }

        public static void SetVersion(string folder, string version)
        {
            File.WriteAllText(Path.Combine(folder, Constants.VERSION_FILE), version ?? string.Empty);
        }

        public static string Name(string folder)
        {
            return ReadFile(folder, Constants.NAME_FILE);
        }

        public static void SetName(string folder, string name)
        {
            File.WriteAllText(Path.Combine(folder, Constants.NAME_FILE), name ?? string.Empty);
        }

        public static bool SurveyPaused(string folder)
        {
            return ReadFile(folder, Constants.PAUSED_FILE) == ProjectStatus.Paused.ToString();
        }

        /// <summary>
        /// Records the survey's project status; only Paused counts as paused.
        /// </summary>
        public static void SetPaused(string folder, ProjectStatus status)
        {
            if (Directory.Exists(folder))
                File.WriteAllText(Path.Combine(folder, Constants.PAUSED_FILE), status.ToString());
        }

        /// <summary>
        /// Copies an asset folder, with its sub-folders, to a folder under the data folder.
        /// Existing files are replaced.
        /// </summary>
        public static void CopyAssetToData(string asset, string dataPath)
        {
            string target = Path.Combine(AppData.DataFolder, dataPath);
            Directory.CreateDirectory(target);
            foreach (string name in AssetManager.List(asset))
            {
                string assetPath = asset + "/" + name;
                if (AssetManager.List(assetPath).Length > 0)
                {
                    CopyAssetToData(assetPath, Path.Combine(dataPath, name));
                    continue;
                }
                using (Stream sin = AssetManager.Open(assetPath))
                using (Stream sout = File.Create(Path.Combine(target, name)))
                {
                    sin.CopyTo(sout);
                }
            }
        }

        /// <summary>
        /// Reads WebPages/&lt;folder&gt;/&lt;name&gt;.html from the data folder. baseFolder is the
        /// folder the file is in; a missing file gives an empty string.
        /// </summary>
        public static string GetHtmlFile(string folder, string name, out string baseFolder)
        {
            baseFolder = Path.Combine(AppData.DataFolder, "WebPages", folder);
            string file = Path.Combine(baseFolder, name + ".html");
            try
            {
                return File.ReadAllText(file);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception reading html file " + file, ex);
                return string.Empty;
            }
        }

        private static string ReadFile(string folder, string fileName)
        {
            string file = Path.Combine(folder, fileName);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
        }
    }
}
