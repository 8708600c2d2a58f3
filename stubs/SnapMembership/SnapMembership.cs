// Stand-in for the SnapMembership single sign-on service, which tells the app which survey server
// holds a user. Its directory is a text file named by the SNAPMEMBERSHIP_FILE environment variable,
// one "username url" a line; without that file the service counts as unreachable.
using System;
using System.IO;
using System.ServiceModel;

namespace SnapMembership
{
    public class SnapMembership
    {
        /// <summary>
        /// The sync server address of the user for the product, or an empty string for an unknown user.
        /// </summary>
        public string GetSyncServicePath(string username, string product)
        {
            string file = Environment.GetEnvironmentVariable("SNAPMEMBERSHIP_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new EndpointNotFoundException("The sign-in service cannot be reached.");

            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && string.Equals(parts[0], username, StringComparison.OrdinalIgnoreCase))
                    return parts[1].Trim();
            }
            return string.Empty;
        }
    }
}
