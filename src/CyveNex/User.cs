/*
 * Plain data holder for a user's identity, credentials, URL and certificate details, with only
 * auto-properties and an empty constructor.
 */
using System;

namespace CyveNex
{
	public class User
	{
		public Guid Id { get; set; }
		public string Username { get; set; }
		public string UserId { get; set; }
		public string HashedPassword { get; set; }
		public string EncryptedPassword { get; set; }
		public string Url { get; set; }
		public bool? FromSubsServer { get; set; }
		public string CertificateSerial { get; set; }
		public string CertificatePublicKey { get; set; }

		public User()
		{
			
		}
	}
}
