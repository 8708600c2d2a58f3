using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SolvaTix
{
    public static class Zip
    {
        /// <summary>
        /// Zips the files, each under its own name, into a new zip (an older one is replaced).
        /// </summary>
        public static bool ZipFiles(List<string> files, string zipFilePath)
        {
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
            return true;
        }

        /// <summary>
        /// Zips every file under the folder with its relative path, leaving out the zip itself when
        /// it is written inside the folder.
        /// </summary>
        public static bool ZipFullFolder(string folder, string zipFilePath)
        {
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            string zipFullPath = Path.GetFullPath(zipFilePath);
            using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (Path.GetFullPath(file) != zipFullPath)
                        archive.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
                }
            }
            return true;
        }

        public static void UnZipFiles(string zipFilePath, string folder)
        {
            ZipFile.ExtractToDirectory(zipFilePath, folder, true);
        }

        /// <summary>
        /// A results zip holds the responses text, any ".EmailAlerts" files and the attachments.
        /// </summary>
        public static void CheckContents(string zipFilePath, out bool hasAttachment, out bool hasEmailAlert)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
            {
                hasEmailAlert = archive.Entries.Any(e => e.Name.EndsWith(Constants.EMAIL_ALERTS_EXT));
                hasAttachment = archive.Entries.Any(e => !e.Name.EndsWith(Constants.EMAIL_ALERTS_EXT) && !e.Name.EndsWith(".txt"));
            }
        }
    }
}
