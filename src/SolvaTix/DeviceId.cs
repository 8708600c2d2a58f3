/*
 * Keeps one identifier per install across app runs. GetDeviceId returns the value cached in
 * memory. If there is none, it reads the value from a file in the app data folder. If that also
 * fails, it creates a new id and writes it to the file. Read and write errors are logged and
 * swallowed, so a failed read leads to a fresh id.
 */
using Android.Content;
using System;
using System.IO;

namespace SolvaTix
{
    public class DeviceId 
    {
        const string _deviceIDFileName = "DeviceID.txt";


        private string _deviceID = "";
        protected static DeviceId _Instance;
        /// <summary>
        /// Created lazily on first get. The public constructor still lets callers make separate
        /// instances.
        /// </summary>
        public static DeviceId Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DeviceId();
                }
                return _Instance;
            }
        }


        public DeviceId()
        { 
            
        }


        public string GetDeviceId()
        {
            if (string.IsNullOrWhiteSpace(_deviceID))
            {
                if (!ReadDeviceID())
                {
                    _deviceID = string.Empty;
                }
            }
            // Reached when the file was missing, could not be read, or held only whitespace. The
            // new id is written so later runs reuse it.
            if (string.IsNullOrWhiteSpace(_deviceID))
            {
                _deviceID = NewDeviceID();
                WriteDeviceID();
            }
            return _deviceID;
        }

        protected bool ReadDeviceID()
        {
            try
            {
                var sFilename = Path.Combine(SymeMex.AppData.DataFolder, _deviceIDFileName);

                if (File.Exists(sFilename))
                {
                    using (var fileStream = new FileStream(sFilename, FileMode.Open, FileAccess.Read, FileShare.None))
                    using (var binaryReader = new BinaryReader(fileStream))
                    {
                        // ReadString expects the length-prefixed string format that
                        // BinaryWriter.Write produces in WriteDeviceID.
                        _deviceID = binaryReader.ReadString();
                    }                   
                }
            }
            catch (Exception ex)
            {
                SymeMex.DrabeTor.Error("Read DeviceID Exception", ex, nameof(ReadDeviceID));
            }
            return !string.IsNullOrWhiteSpace(_deviceID);
        }


        protected void WriteDeviceID()
        {
            try
            {
                var sFilename = Path.Combine(SymeMex.AppData.DataFolder, _deviceIDFileName);

                // A write failure is only logged, so the new id then lasts only for this run.
                if (File.Exists(sFilename))
                {
                    File.Delete(sFilename);
                }

                using (var binaryWriter = new BinaryWriter(File.Open(sFilename, FileMode.Create)))
                {                   
                    binaryWriter.Write(_deviceID);
                }
            }
            catch (Exception ex)
            {
                SymeMex.DrabeTor.Error("Write DeviceID Exception", ex, nameof(WriteDeviceID));
            }
        }


        private string NewDeviceID()
        {
            string deviceId = string.Empty;
            try
            {
                // Create a new unique identity for this device
                string deviceName = SymeMex.AppData.Device.GetDeviceName();
                string guid = System.Guid.NewGuid().ToString();
                // The platform number is padded to two digits. For example, platform 3 and device
                // name "Pixel, 7" give "03-<guid>-Pixel 7" once commas are removed.
                deviceId = string.Format("{0:00}-{1}-{2}", (int)SymeMex.AppData.Platform, guid, deviceName)
                                .Replace(",", "");

                SymeMex.DrabeTor.Info("New Device Id created:" + deviceId + "  " + deviceId.Length.ToString(), nameof(NewDeviceID));
            }
            catch(Exception ex)
            {
                SymeMex.DrabeTor.Error("Exception whilst creating device id - falling back to guid", ex, nameof(NewDeviceID));
                // This fallback is a bare GUID, with no platform prefix and no device name.
                deviceId = System.Guid.NewGuid().ToString() ;
            }
            return deviceId;
        }


       
    }
}
