using System;
using System.Security.Cryptography;
using System.Text;

namespace SolvaTix
{
    public static class Hash
    {
        /// <summary>
        /// Base64 of the SHA-256 of the UTF-8 text.
        /// </summary>
        public static string HashString(string text)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
