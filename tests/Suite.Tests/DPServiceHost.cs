using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DPService;
using SOLROTIA.Common;
using SOLROTIA.Plugin;

namespace Suite.Tests
{
    /// <summary>
    /// Starts the service engine (DPService.ServiceCore, as the service's timer does) on free TCP and
    /// UDP ports of this machine, and talks to it as the console and the client programs do: frames
    /// FF FE + payload + FF FE, payload encrypted with the brand name unless plain.
    /// </summary>
    public sealed class DPServiceHost : IDisposable
    {
        public readonly int TcpPort;
        public readonly int UdpPort;
        public readonly ServiceCore Core;

        public DPServiceHost(int udpPort = 0)
        {
            CommonTestSettings.Apply();
            TcpPort = new CheckIP().FindFreeEphemeralPort();
            UdpPort = udpPort > 0 ? udpPort : new CheckIP().FindFreeEphemeralPort();
            lock (Constants.Settings)
            {
                // ServiceCore's constructor reads the ports of its Constants.
                Constants.Settings["ServicePortTCPDefault"] = TcpPort.ToString();
                Constants.Settings["ServicePortUDPDefault"] = UdpPort.ToString();
                Core = new ServiceCore();
                Constants.Settings.Remove("ServicePortTCPDefault");
                Constants.Settings.Remove("ServicePortUDPDefault");
            }
            // As in the service (a timer thread): with the test runner's context the background worker
            // would sleep on one of the runner's threads.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try { Core.Initialize(); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        public static byte[] Frame(byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 4];
            frame[0] = frame[frame.Length - 2] = 0xFF;
            frame[1] = frame[frame.Length - 1] = 0xFE;
            Array.Copy(payload, 0, frame, 2, payload.Length);
            return frame;
        }

        public TcpClient Connect()
        {
            return new TcpClient("127.0.0.1", TcpPort);
        }

        /// <summary>Sends one command and returns the texts of the first <paramref name="frames"/> frames of the answer
        /// (binary frames as their bytes in Latin-1); an empty list when nothing came within the timeout.</summary>
        public List<string> Send(string command, int frames = 1, bool plain = false, byte[] binary = null)
        {
            using (TcpClient client = Connect())
            {
                return Send(client, command, frames, plain, binary);
            }
        }

        public static List<string> Send(TcpClient client, string command, int frames = 1, bool plain = false, byte[] binary = null, int timeout = 10000)
        {
            byte[] payload = Encoding.UTF8.GetBytes(command);
            if (binary != null)
            {
                byte[] both = new byte[payload.Length + binary.Length];
                payload.CopyTo(both, 0);
                binary.CopyTo(both, payload.Length);
                payload = both;
            }
            if (!plain) { payload = new Serialization().Crypt(payload, "MELRENO"); }
            byte[] frame = Frame(payload);
            client.GetStream().Write(frame, 0, frame.Length);
            return Receive(client, frames, plain, timeout);
        }

        public static List<string> Receive(TcpClient client, int frames, bool plain, int timeout = 10000)
        {
            List<string> answers = new List<string>();
            List<byte> received = new List<byte>();
            byte[] buffer = new byte[65536];
            client.Client.ReceiveTimeout = timeout;
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (answers.Count < frames && DateTime.Now < end)
            {
                int read;
                try { read = client.Client.Receive(buffer); }
                catch (SocketException) { break; }
                if (read <= 0) { break; }
                for (int i = 0; i < read; i++) { received.Add(buffer[i]); }
                // A frame ends at the first FF FE whose content decrypts (ciphertext may hold FF FE).
                for (int i = 2; i + 1 < received.Count && answers.Count < frames; i++)
                {
                    if (received[i] != 0xFF || received[i + 1] != 0xFE) { continue; }
                    byte[] content = received.GetRange(2, i - 2).ToArray();
                    byte[] clear = content.Length == 0 || plain ? content : new Serialization().Decrypt(content, "MELRENO");
                    if (clear == null) { continue; }
                    answers.Add(Encoding.GetEncoding("ISO-8859-1").GetString(clear).TrimEnd('\0'));
                    received.RemoveRange(0, i + 2);
                    i = 1;
                }
            }
            return answers;
        }

        public string Probe(string message, int port = 0)
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(message);
                udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port > 0 ? port : UdpPort));
                udp.Client.ReceiveTimeout = 10000;
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                return Encoding.UTF8.GetString(udp.Receive(ref from)).TrimEnd('\0');
            }
        }

        public void Dispose()
        {
            Core.StopService();
            Core.Dispose();
        }
    }
}
