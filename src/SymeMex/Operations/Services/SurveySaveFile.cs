/*
 * Saves and loads a single survey state object as an XML text file, by default under the app data
 * folder. Save serialises the object with XmlSerializer and, on the WPF platform, encrypts the
 * text before writing it; other platforms write the plain XML. Load reads the whole file and tells
 * the two forms apart by whether the text starts with an XML declaration, decrypting it first when
 * it does not. Failures are caught rather than thrown: Save reports them as false, and Load
 * returns a newly constructed SurveySaveState.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using SolvaTix;

namespace SymeMex.Operations.Services
{
    public static class SurveySaveFile
    {
        static string _stateFileName = "SurveyState.xml";
        /// <summary>
        /// Computed once, when the class is first used, from AppData.DataFolder; a later change to
        /// that folder does not move the default path used by the parameterless Save and Load,
        /// Delete and Exists.
        /// </summary>
        static string _stateFilePath = Path.Combine(AppData.DataFolder, _stateFileName);

        public static bool Save(SurveySaveState state)
        {
            return Save(state, _stateFilePath);
        }

        /// <summary>
        /// Returns true only once the encoded text has been written; any exception is logged and
        /// yields false.
        /// </summary>
        public static bool Save(SurveySaveState state, string savePath)
        {
            bool result = false;

            try
            {
                // The partials folder is created whatever savePath is, before the target file's
                // own folder.
                if (!Directory.Exists(FolderHelper.PartialsFolder))
                {
                    Directory.CreateDirectory(FolderHelper.PartialsFolder);
                }

                if (!Directory.Exists(Path.GetDirectoryName(savePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                }

                // The old file is removed before the new text is produced, so a failure from here
                // on leaves no state file at savePath.
                if (File.Exists(savePath))
                    File.Delete(savePath);

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SurveySaveState));
                string rawState;

                using (StringWriter textWriter = new StringWriter())
                {
                    xmlSerializer.Serialize(textWriter, state);
                    rawState = textWriter.ToString();
                }

                string encstate;

                // XmlSerializer writing to a TextWriter puts an XML declaration first, and Load
                // relies on that "<?xml" prefix to recognise the unencrypted form.
                if (AppData.Platform == SymeMex.Platform.DeviceType.WPF)
                {
                    // A failed encryption gives an empty string: nothing is written and Save
                    // returns false.
                    encstate = EncryptStateNew(rawState);
                    if (encstate == string.Empty)
                        throw new InvalidOperationException("The survey state could not be encrypted");
                }
                else
                {
                    encstate = rawState;
                }

                using (StreamWriter file = new StreamWriter(savePath))
                {
                    file.Write(encstate);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception saving partial survey file " + savePath, ex);
            }

            return result;
        }

        public static SurveySaveState Load()
        {
            return Load(_stateFilePath);
        }

        /// <summary>
        /// A missing file, failed decryption or unparsable XML is logged, and the caller gets the
        /// state built so far: by default a newly constructed SurveySaveState.
        /// </summary>
        public static SurveySaveState Load(string stateFilePath)
        {
            SurveySaveState state = new SurveySaveState();

            string encstate = string.Empty;
            try
            {
                using (StreamReader file = new StreamReader(stateFilePath))
                {
                    encstate = file.ReadToEnd();
                }

                if (!IsEncrypted(encstate))
                {
                    state = DeserialiseState(encstate);
                }
                // Only a file that is not plain XML is fed through decryption.
                else if (AppData.Platform == SymeMex.Platform.DeviceType.WPF || IsEncrypted(encstate))
                {
                    state = DeserialiseState(DecryptState(encstate));
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception reading users file", ex);
            }

            return state;
        }

        /// <summary>
        /// Any text not starting with "&lt;?xml" counts as encrypted, an empty file included.
        /// </summary>
        private static bool IsEncrypted(string data)
        {
            return !data.StartsWith("<?xml");
        }

        /// <summary>
        /// DecryptStateNew already turns its own failures into an empty string; DeserialiseState
        /// then fails to parse that, logs it and returns a new state.
        /// </summary>
        private static string DecryptState(string encstate)
        {
            string result = string.Empty;

            try
            {
                result = DecryptStateNew(encstate);
            }
            catch (Exception ex)
            {
                result = string.Empty;
                DrabeTor.Error("Exception decrypting state" , ex);
            }

            return result;
        }

        /// <summary>
        /// Swallows every exception from EncryptRSAPublic and returns an empty string in its place.
        /// </summary>
        private static string DecryptStateNew(string encstate)
        {
            string result = string.Empty;

            try
            {
                result = EncryptRSAPublic.DecryptString1024(encstate);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Failures are swallowed and come back as an empty string, which is what Save tests for.
        /// </summary>
        private static string EncryptStateNew(string rawstate)
        {
            string result = string.Empty;

            try
            {
                result = EncryptRSAPublic.EncryptString1024(rawstate);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// A parse failure is logged under the users-file message and yields a new SurveySaveState
        /// rather than an exception.
        /// </summary>
        private static SurveySaveState DeserialiseState(string rawstate)
        {
            SurveySaveState state = new SurveySaveState();
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SurveySaveState));

                // Deserialize the text to a new object.
                using (TextReader textReader = new StringReader(rawstate))
                {
                    state = (SurveySaveState)xmlSerializer.Deserialize(textReader);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception reading users file", ex);
            }

            return state;
        }

        /// <summary>
        /// Acts only on the default path; files written elsewhere through the two-argument Save are
        /// left alone.
        /// </summary>
        public static void Delete()
        {
            if (File.Exists(_stateFilePath))
                File.Delete(_stateFilePath);
        }

        public static bool Exists => File.Exists(_stateFilePath);
    }
}
