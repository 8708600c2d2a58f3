/*
 * Plain data holder for a user name, encrypted password, device id, device width and
 * SMAClientVersion.
 */
namespace SymeMex
{
    public class UserInfo
    {
        public string UserName { get; set; }
        public string EncryptedPassword { get; set; }
        public string DeviceId { get; set; }
        public int DeviceWidth { get; set; }
        public string SMAClientVersion { get; set; }
    }
}
