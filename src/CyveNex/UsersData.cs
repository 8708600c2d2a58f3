using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SolvaTix;
using SymeMex;

namespace CyveNex
{
    /// <summary>
    /// The users who have logged in on this device, saved to Users.xml in the data folder, and the
    /// user logged in now.
    /// </summary>
    public class UsersData : ManageData<User>
    {
        public const string __USERS_FILE = "Users.xml";

        static UsersData instance;

        public static UsersData Instance
        {
            get
            {
                if (instance == null)
                    instance = new UsersData();
                return instance;
            }
        }

        public User LoggedInUser { get; set; }

        private static string FileName
        {
            get { return Path.Combine(AppData.DataFolder, __USERS_FILE); }
        }

        /// <summary>
        /// Reads the users file; nobody is logged in afterwards.
        /// </summary>
        public void Start()
        {
            LoggedInUser = null;
            LoadData();
        }

        public bool FileExists()
        {
            return File.Exists(FileName);
        }

        public bool SaveData()
        {
            return SaveData(null);
        }

        protected override bool Load(object obj)
        {
            try
            {
                if (File.Exists(FileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<User>));
                    using (StreamReader sr = new StreamReader(FileName))
                    {
                        Items.AddRange((List<User>)serializer.Deserialize(sr));
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception reading users file", ex);
                return true;
            }
        }

        protected override bool Save(object obj)
        {
            try
            {
                Directory.CreateDirectory(AppData.DataFolder);
                XmlSerializer serializer = new XmlSerializer(typeof(List<User>));
                using (FileStream os = File.Create(FileName))
                {
                    serializer.Serialize(os, Items);
                }
                return true;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception writing users file", ex);
                return false;
            }
        }

        public bool IsLoggedIn()
        {
            return LoggedInUser != null && !string.IsNullOrWhiteSpace(LoggedInUser.Username);
        }

        public string LoggedInUserName()
        {
            return IsLoggedIn() ? LoggedInUser.Username : string.Empty;
        }

        /// <summary>
        /// The logged-in user's folder name under Users; the demo folder when nobody is logged in.
        /// </summary>
        public string LoggedInUserFolder
        {
            get { return IsLoggedIn() ? UserFolder(LoggedInUser) : Constants.DEMO_FOLDER_NAME; }
        }

        /// <summary>
        /// The folder name of a user: the user name with characters a file name cannot hold
        /// replaced.
        /// </summary>
        public string UserFolder(User user)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(user.Username.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Returns false when no stored user has that Id.
        /// </summary>
        public bool SetLoggedInUser(Guid id)
        {
            User user = Items.FirstOrDefault(u => u.Id == id);
            if (user == null)
                return false;
            LoggedInUser = user;
            return true;
        }

        public void ClearLoggedInUser()
        {
            LoggedInUser = null;
        }

        private User Find(string username)
        {
            return Items.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the user, replacing a stored user of the same name.
        /// </summary>
        public void AddUser(User user, bool save)
        {
            User existing = Find(user.Username);
            if (existing != null)
                Items[Items.IndexOf(existing)] = user;
            else
                Items.Add(user);
            if (save)
                SaveData();
        }

        /// <summary>
        /// A stored user of the same name keeps its Id and takes the new login details; otherwise
        /// the user is added. Saves, and returns the stored user.
        /// </summary>
        public User AddOrUpdateUser(User user)
        {
            User existing = Find(user.Username);
            if (existing == null)
            {
                existing = user;
                Items.Add(user);
            }
            else
            {
                existing.UserId = user.UserId;
                existing.HashedPassword = user.HashedPassword;
                existing.EncryptedPassword = user.EncryptedPassword;
                existing.Url = user.Url;
                existing.FromSubsServer = user.FromSubsServer;
            }
            SaveData();
            return existing;
        }

        /// <summary>
        /// True when a stored user has this name and password; that user is returned in user.
        /// </summary>
        public bool VerifyLocalUser(string username, string password, ref User user)
        {
            User stored = Find(username);
            if (stored == null || string.IsNullOrEmpty(stored.HashedPassword) || stored.HashedPassword != Hash.HashString(password))
                return false;
            user = stored;
            return true;
        }

        public void SetUrl(string username, string url, bool save)
        {
            User user = Find(username);
            if (user == null)
                return;
            user.Url = url;
            if (save)
                SaveData();
        }

        public void SetEncryption(string username, string url, string serial, string publicKey)
        {
            foreach (User user in Items.Where(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase) && u.Url == url))
            {
                user.CertificateSerial = serial;
                user.CertificatePublicKey = publicKey;
            }
        }

        /// <summary>
        /// The stored user with this name or folder name, or null.
        /// </summary>
        public User GetUserDetails(string usernameOrFolder)
        {
            return Find(usernameOrFolder) ?? Items.FirstOrDefault(u => string.Equals(UserFolder(u), usernameOrFolder, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The folders under Users in the data folder.
        /// </summary>
        public List<string> GetUserFolderNames()
        {
            string users = Path.Combine(AppData.DataFolder, Constants.USERS_FOLDER);
            if (!Directory.Exists(users))
                return new List<string>();
            return Directory.GetDirectories(users).Select(Path.GetFileName).ToList();
        }
    }
}
