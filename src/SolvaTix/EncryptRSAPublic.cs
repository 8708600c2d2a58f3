using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace SolvaTix
{
    /// <summary>
    /// RSA (PKCS#1 v1.5) over keys in .NET's XML key format. Text longer than one key block is
    /// cut into blocks; the cipher blocks are joined and Base64 encoded.
    /// </summary>
    public static class EncryptRSAPublic
    {
        /// <summary>
        /// Public half of the survey server's login key: passwords are sent encrypted with it.
        /// </summary>
        const string SERVER_PUBLIC_KEY_2048 = "<RSAKeyValue><Modulus>kM+YeQAZElfkYUxrHHMEhGmcXr3SfMudGzP4kvuxiTgqI2H7HnU9K4VpeSfjDQHt5pK6e/RICHMG8Sm1g2i16wXQFzt/9l8ZlMXoW6+GWvtjN46Q2Nu3AXEzFuNxgKTtQ9Wi9joz+NMUszzRUcvgvM9H8OXRNf8csZGPZgXPHbP+MK3RpfVGTLl/llpBEv1SUB7vUsd8QGA9AGeMOwuBts94Rb9AQC7AY6lauvpexx/skUyvAGg7WceBL3BoLKpoqDNpatV6IFnbGIMgVKHArWcrlljCfz+Zt1oCCPOSIC4sZF+sjbc8xm16F7BV2DiWPBKFq/FkdiwxhArERXbldQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// The app's own key for what it keeps on the device (the saved survey state).
        /// </summary>
        const string DEVICE_KEY_1024 = "<RSAKeyValue><Modulus>zVQgdKuPurwYdqtXOAdXqlBy3dsIQv5q5G3utrEKIlpuK4MMZbPiGAZbOiWfQwNiVAePkrmmAzB2eRmldjFVZDDya8j50befHcaair6W/Jb0PygseywqmkPxe9P6bOdNpyt87jKntkG/vllbxjdIVYCVHwRn2TvY5n4FLkPDb+k=</Modulus><Exponent>AQAB</Exponent><P>5YBFZR4xJUaXnfUxh8O/GqubSHfNLSJoz5WbgtrnD0DkDMLzVuGXeln6kqG6YzAq0ULzrSBCDu+7BuCIQm1kVQ==</P><Q>5QlaNTAEK5y+wnoCYSTcT2LMODRhsktMx3z6HD3cfKQ3KpUH4zM3xXRfClorIyxBml5Gy1oEEO2HUG5ORebRRQ==</Q><DP>iPJw9nT8uJSWNrCwfKYm7EBIqgarDWrCBlTs9jmvtV9wddkDIe392QnGRydwtG1yr2p3Q/DC2mzdOq5TQOhL/Q==</DP><DQ>vk+fHULgtDxyZbZr87xlM7Gsb6dW5oebLMe0K3NbmlX5YPCktS0B0ph3wGpcHcXQXSypNp99cXNtVG/TqlG44Q==</DQ><InverseQ>nMKZTDEb7Hp0DFfZMAlNmFwcz6Q1cxBVJtDsjB1kIGgoKPK5QRIAjzbC8vHzKeJ56ggpR6Nm8sXF6lYsZqDROQ==</InverseQ><D>K+8vTqeTBorO1T2OWQ/BI1E5ct02JFeZ+azIIlE5cOZWonrVAUH/Q9LAXG3GaSllNcO0ZdnReuc4wmrJa8PcmER/cgkecUXOMjlbVqY8PNDFkWJm4mydEnUm8K0qB/nmIeQor9CeZk2VIE/qWAKjR+lS0nlaaVrYemRKKfWSNDE=</D></RSAKeyValue>";

        public static string EncryptString2048(string text)
        {
            return EncryptData(text, SERVER_PUBLIC_KEY_2048, 2048, Encoding.UTF8);
        }

        public static string EncryptString1024(string text)
        {
            return EncryptData(text, DEVICE_KEY_1024, 1024, Encoding.UTF8);
        }

        public static string DecryptString1024(string text)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(DEVICE_KEY_1024);
                byte[] data = Convert.FromBase64String(text);
                int blockSize = 1024 / 8;
                List<byte> plain = new List<byte>();
                for (int i = 0; i < data.Length; i += blockSize)
                {
                    plain.AddRange(rsa.Decrypt(new ArraySegment<byte>(data, i, blockSize).ToArray(), RSAEncryptionPadding.Pkcs1));
                }
                return Encoding.UTF8.GetString(plain.ToArray());
            }
        }

        public static string EncryptData(string text, string publicKey, int bits, Encoding encoding)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(publicKey);
                byte[] data = encoding.GetBytes(text);
                // PKCS#1 v1.5 padding takes 11 bytes of each block.
                int blockSize = bits / 8 - 11;
                List<byte> cipher = new List<byte>();
                for (int i = 0; i < data.Length; i += blockSize)
                {
                    cipher.AddRange(rsa.Encrypt(new ArraySegment<byte>(data, i, Math.Min(blockSize, data.Length - i)).ToArray(), RSAEncryptionPadding.Pkcs1));
                }
                return Convert.ToBase64String(cipher.ToArray());
            }
        }
    }
}
