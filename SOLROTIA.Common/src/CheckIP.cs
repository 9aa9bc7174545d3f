using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SOLROTIA.Plugin;

namespace SOLROTIA.Common
{
    public class CheckIP
    {
        /// <summary>
        /// The IPv4 addresses of this machine's active interfaces, loopback left out; only
        /// 127.0.0.1 when there is no other. The LocalIP setting of Constants replaces them.
        /// </summary>
        public List<IPAddress> GetIP()
        {
            List<IPAddress> list = new List<IPAddress>();
            foreach (string ip in new Constants().LocalIP)
            {
                list.Add(IPAddress.Parse(ip));
            }
            if (list.Count > 0)
            {
                return list;
            }
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.OperationalStatus != OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation ip in n.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip.Address) && !list.Contains(ip.Address))
                    {
                        list.Add(ip.Address);
                    }
                }
            }
            if (list.Count == 0)
            {
                list.Add(IPAddress.Loopback);
            }
            return list;
        }

        /// <summary>
        /// True when the port cannot be bound for the protocol (Udp, else Tcp) because it is in use;
        /// msgError then holds the reason.
        /// </summary>
        public bool IsBusy(int port, ProtocolType protocolType, ref string msgError)
        {
            bool isUdp = protocolType == ProtocolType.Udp;
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            foreach (IPEndPoint endPoint in isUdp ? properties.GetActiveUdpListeners() : properties.GetActiveTcpListeners())
            {
                if (endPoint.Port == port)
                {
                    msgError = string.Format("{0} {1}: {2} in use", protocolType, port, endPoint);
                    return true;
                }
            }
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, isUdp ? SocketType.Dgram : SocketType.Stream, isUdp ? ProtocolType.Udp : ProtocolType.Tcp))
                {
                    socket.Bind(new IPEndPoint(IPAddress.Any, port));
                }
                return false;
            }
            catch (SocketException e)
            {
                msgError = string.Format("{0} {1}: {2}", protocolType, port, e.Message);
                return true;
            }
        }

        /// <summary>A port that the system gives as free at the time of the call.</summary>
        public int FindFreeEphemeralPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public bool IsProcessOpen(string[] processNames)
        {
            foreach (string name in processNames)
            {
                Process[] processes = Process.GetProcessesByName(name);
                if (processes.Length > 0 || IsMonoProcessOpen(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Under Mono on Linux a program's process is named "mono": its command line names the .exe.
        /// </summary>
        private bool IsMonoProcessOpen(string name)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix || !System.IO.Directory.Exists("/proc"))
                return false;
            foreach (string dir in System.IO.Directory.GetDirectories("/proc"))
            {
                try
                {
                    string[] args = System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "cmdline")).Split('\0');
                    if (args.Length > 1 && System.IO.Path.GetFileName(args[0]).StartsWith("mono")
                        && Array.Exists(args, a => string.Equals(System.IO.Path.GetFileName(a), name + ".exe", StringComparison.OrdinalIgnoreCase)))
                        return true;
                }
                catch (Exception) { }
            }
            return false;
        }
    }
}
