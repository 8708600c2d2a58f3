using System;
using System.IO;
using System.Linq;

namespace SolvaTix
{
    /// <summary>
    /// The assets shipped with the app: the Assets folder beside the program.
    /// </summary>
    public static class AssetManager
    {
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        /// <summary>
        /// Opens an asset for reading; throws FileNotFoundException when there is none.
        /// </summary>
        public static Stream Open(string path)
        {
            return File.OpenRead(Path.Combine(Root, path));
        }

        /// <summary>
        /// The names of the files and folders in an asset folder; empty for a file or a missing
        /// folder.
        /// </summary>
        public static string[] List(string path)
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).ToArray();
        }
    }
}
