/*
 * Picks a folder on external storage for saving files, and builds the path for a statistics
 * export. GetSaveLocation tries a fixed list of folders in order and uses LocationFound on each
 * one. LocationFound checks file permission and creates the folder if it is missing.
 * GetStatsFileLocation follows its own fallback chain without the permission check, then adds a
 * timestamped file name. Failures are reported to the user with error message boxes and to the
 * log.
 */
using System;
using System.IO;
using SolvaTix;
using Xamarin.Forms;

namespace SymeMex
{
    public class SaveToLocation : ISaveToLocation
    {
        public SaveToLocation()
        {
        }

        /// <summary>
        /// Tries the public Documents folder, then Documents and My Documents under the storage
        /// root, then public Pictures, and keeps the first one that exists or can be created.
        /// </summary>
        public bool GetSaveLocation(out string strFolder)
        {
            bool bOK = false;
            strFolder = String.Empty;

            try
            {

                // When external storage is not mounted, no folder is tried and the result is
                // false.
                if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted)
                {
                    UI.MessageBox.ShowErrorMessage("Unable to save the file.  The external storage is not mounted.");
                }
                else
                {
                    strFolder = Android.OS.Environment.GetExternalStoragePublicDirectory("Documents").Path;

                    bOK = LocationFound(strFolder);
                    if (!bOK)
                    {
                        strFolder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Documents");
                        bOK = LocationFound(strFolder);

                    }
                    if (!bOK)
                    {
                        strFolder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "My Documents");
                        bOK = LocationFound(strFolder);
                    }
                    if (!bOK)
                    {
                        strFolder = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).Path;
                        bOK = LocationFound(strFolder);
                    }
                }
            }
            catch (Exception e)
            {
                DrabeTor.Error(string.Format("SaveStats Exception"), e);

                UI.MessageBox.ShowErrorMessage(Localisation.Resources.DataSavedFailure);

            }

            if (!bOK)
            {
                // The path of the last folder tried is added to the failure message; it is empty
                // when storage was not mounted.
                UI.MessageBox.ShowErrorMessage($"{Localisation.Resources.DataSavedFailure}{strFolder}");
            }

            return bOK;
        }

        /// <summary>
        /// Returns true when the folder exists, or can be created, and file permission is held.
        /// </summary>
        public bool LocationFound(string strFolder)
        {
            bool retVal = false;
            DrabeTor.Info("In LocationFound");

            // Blocks on the asynchronous permission check. Without permission it returns false
            // before any folder is checked or created.
            if (!Permissions.HasFilePermission().GetAwaiter().GetResult())
            {
                return false;
            }

            try
            {
                if (Directory.Exists(strFolder) || System.IO.Directory.Exists(strFolder))
                {
                    //strFolder is a valid path
                    DrabeTor.Info("ExternalStorageDirectory Folder:" + strFolder);

                    retVal = true;

                }
                else
                {
                    DrabeTor.Info("Attempting to create:" + strFolder);
                    // Creating the folder can throw or quietly fail, so the result depends on the
                    // existence check that follows; any exception is logged and gives false.
                    Directory.CreateDirectory(strFolder);

                    //try again
                    if (Directory.Exists(strFolder) || System.IO.Directory.Exists(strFolder))
                    {
                        //strFolder is a valid path
                        DrabeTor.Info("Folder Created:" + strFolder);
                        retVal = true;
                    }
                }

            }
            catch (Exception e)
            {
                DrabeTor.Error("LocationFound " + strFolder + " exception", e);
            }

            return retVal;
        }

        /// <summary>
        /// Reports whether a statistics file path could be formed; the path is returned through
        /// strFile.
        /// </summary>
        public bool GetStatsFileLocation(out string strFile)
        {
            strFile = String.Empty;
            bool bOK = false;

            if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted)
            {
                // Messages here go through DispatchAdapter.Invoke.
                DispatchAdapter.Invoke(() => SymeMex.UI.MessageBox.ShowErrorMessage("Unable to save the file. The external storage is not mounted."));
            }
            else
            {
                string strFolder = Android.OS.Environment.GetExternalStoragePublicDirectory("Documents").Path;
                // Fallback order: the public Documents folder, then Documents under the storage
                // root, which is created if missing. My Documents is tried only if that creation
                // fails, and Pictures only if My Documents is also missing.
                if (!System.IO.Directory.Exists(strFolder))
                {
                    strFolder = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Documents");

                    if (!System.IO.Directory.Exists(strFolder))
                    {
                        System.IO.Directory.CreateDirectory(strFolder);

                        if (!System.IO.Directory.Exists(strFolder))
                        {
                            strFolder = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "My Documents");
                            if (!System.IO.Directory.Exists(strFolder))
                            {
                                strFolder = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).Path;
                            }
                        }
                    }
                }


                // One last attempt to create whichever folder the chain ended on.
                if (!System.IO.Directory.Exists(strFolder))
                {
                    System.IO.Directory.CreateDirectory(strFolder);

                }

                bOK = System.IO.Directory.Exists(strFolder);
                if (!bOK)
                {
                    DispatchAdapter.Invoke(() => SymeMex.UI.MessageBox.ShowErrorMessage("Unable to save the file to the folder: " + strFolder));
                }
                else
                {
                    // The file name carries the local time as a 14-digit yyyyMMddHHmmss stamp, so
                    // exports made in different seconds do not overwrite each other.
                    strFile = System.IO.Path.Combine(strFolder, String.Format("SymeMexStatistics.{0}.html", (DateTime.Now.ToString("yyyyMMddHHmmss"))));
                }
            }
            return bOK;
        }


    }
}
