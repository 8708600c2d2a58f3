/*
 * Answers whether the device is online, whether a given server can be reached, and what the
 * device's first IPv4 address is. The URL check asks the connectivity service first and tries the
 * network only after that says yes.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.Net;

namespace SymeMex.Platform.Droid
{
    /// <summary>
    /// Network state from the connectivity service. A URL is checked by opening a connection to its
    /// host and port.
    /// </summary>
    public class Network : INetwork
    {
        /// <summary>
        /// Upper bound on the wait for the TCP connect in CheckConnection(url); a slower server
        /// counts as unreachable.
        /// </summary>
        private const int ConnectTimeoutMilliseconds = 3000;

        public bool CheckConnection()
        {
            var connectivityManager = Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
            // No connectivity service or no active network counts as offline.
            return connectivityManager?.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsConnected;
        }

        public bool CheckConnection(string url)
        {
            // Being offline, or a relative or malformed URL, gives false without any connection
            // attempt.
            if (!CheckConnection() || !System.Uri.TryCreate(url, UriKind.Absolute, out System.Uri uri))
            {
                return false;
            }

            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(ConnectTimeoutMilliseconds) && client.Connected;
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Warn("No connection to " + uri.Host + ":" + uri.Port + " " + ex.Message);
                return false;
            }
        }

        public string GetIPAddress()
        {
            // Keeps interfaces that are up and not loopback, flattens their unicast addresses and
            // takes the first IPv4 one; with none, the result is an empty string.
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            return address?.Address.ToString() ?? string.Empty;
        }
    }
}
