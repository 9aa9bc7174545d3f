using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using SOLROTIA.Common;
using SOLROTIA.Plugin;

namespace TelnoTia.Model
{
    /// <summary>
    /// TCP link of the console to the DPService. A request is one frame FF FE body FF FE, whose body
    /// is the command text followed by the payload, encrypted with the brand name (plain for the
    /// commands the service reads in clear). A reply (ReceivePlus) is two frames: the class part,
    /// handed back still encrypted in the buffer, and the message part, decrypted into message[0].
    /// Receive reads the single-frame reply of the module commands (GR...).
    /// </summary>
    public class ModelTCP : IDisposable
    {
        #region region fields
        TcpClient     tcpClient;
        NetworkStream networkStream;
        Main          modelConsole;
        Constants     constants;
        #endregion

        #region constructors
        public ModelTCP(Main modelConsoleParam)
        {
            this.modelConsole = modelConsoleParam;
            this.constants = new Constants();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Connects to serviceIP, closing any earlier link first. A discovered address gets a shorter
        /// connect wait, since the discovery tries one address after the other. On success the
        /// console model learns the address it reached (DPServiceIP works out IsServiceLocal).
        /// </summary>
        public bool Open(IPDPS serviceIP, bool isDiscoveredAddress, ref string msgErr)
        {
            Close();
            try
            {
                this.tcpClient = new TcpClient();
                IAsyncResult asyncResult = this.tcpClient.BeginConnect(serviceIP.HostNameOrAddress, serviceIP.HostPort, null, null);
                if (!asyncResult.AsyncWaitHandle.WaitOne(isDiscoveredAddress ? 2000 : 10000))
                {
                    throw new TimeoutException("Tempo di connessione scaduto.");
                }
                this.tcpClient.EndConnect(asyncResult);
                this.networkStream = this.tcpClient.GetStream();
            }
            catch (Exception ex)
            {
                msgErr = string.Format("Impossibile collegarsi al servizio {0}:{1}. {2}", serviceIP.HostNameOrAddress, serviceIP.HostPort, ex.Message);
                Close();
                return false;
            }

            if (this.modelConsole != null)
            {
                IPDPS reachedIP = new IPDPS();
                reachedIP.HostNameOrAddress = serviceIP.HostNameOrAddress;
                reachedIP.HostPort = serviceIP.HostPort;
                this.modelConsole.DPServiceIP = reachedIP;
            }
            return true;
        }
        public void Close()
        {
            if (this.networkStream != null)
            {
                this.networkStream.Close();
                this.networkStream = null;
            }
            if (this.tcpClient != null)
            {
                this.tcpClient.Close();
                this.tcpClient = null;
            }
        }
        public void Dispose()
        {
            Close();
        }

        public ResponseMessage SendPlus(string command, byte[] data)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            if (this.networkStream == null)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Servizio non collegato.");
                return responseMessage;
            }
            try
            {
                byte[] commandBytes = Encoding.UTF8.GetBytes(command);
                byte[] body = new byte[commandBytes.Length + (data == null ? 0 : data.Length)];
                Array.Copy(commandBytes, 0, body, 0, commandBytes.Length);
                if (data != null)
                {
                    Array.Copy(data, 0, body, commandBytes.Length, data.Length);
                }
                // The service reads these commands in clear (PreExamineInput), all others encrypted.
                if (command != "GETALLCUSTOMERS" && !command.StartsWith("SOLROTIA_UPDSW;") && !command.StartsWith("SOLROTIA_UPDSWSTREAM;"))
                {
                    body = new Serialization().Crypt(body, this.constants.BrandName);
                }

                byte[] frame = new byte[body.Length + 4];
                frame[0] = 0xFF;
                frame[1] = 0xFE;
                Array.Copy(body, 0, frame, 2, body.Length);
                frame[frame.Length - 2] = 0xFF;
                frame[frame.Length - 1] = 0xFE;

                // A reply that came after its wait ran out would be read as the reply to this command.
                byte[] stale = new byte[4096];
                while (this.networkStream.DataAvailable)
                {
                    this.networkStream.Read(stale, 0, stale.Length);
                }

                this.networkStream.Write(frame, 0, frame.Length);
                responseMessage.Status = 0;
            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nell'invio del comando al servizio. " + ex.Message);
            }
            return responseMessage;
        }

        /// <summary>
        /// Waits timeout1 for the reply to begin and timeout2 for each further piece.
        /// </summary>
        public ResponseMessage ReceivePlus(ref byte[] buffer, TimeSpan timeout1, TimeSpan timeout2)
        {
            return Read(ref buffer, timeout1, timeout2, true);
        }
        public ResponseMessage Receive(ref byte[] buffer, TimeSpan timeout1, TimeSpan timeout2)
        {
            return Read(ref buffer, timeout1, timeout2, false);
        }
        #endregion

        #region private methods
        private ResponseMessage Read(ref byte[] buffer, TimeSpan timeout1, TimeSpan timeout2, bool isTwoFrames)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            if (this.networkStream == null)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Servizio non collegato.");
                return responseMessage;
            }

            List<byte> received = new List<byte>();
            byte[] piece = new byte[8192];
            try
            {
                while (true)
                {
                    TimeSpan wait = received.Count == 0 ? timeout1 : timeout2;
                    if (!this.tcpClient.Client.Poll((int)Math.Min(wait.TotalMilliseconds * 1000, int.MaxValue), SelectMode.SelectRead))
                    {
                        responseMessage.Status = -1;
                        responseMessage.message.Add(received.Count == 0 ? "Nessuna risposta dal servizio." : "Risposta del servizio incompleta.");
                        return responseMessage;
                    }
                    int count = this.networkStream.Read(piece, 0, piece.Length);
                    if (count == 0)
                    {
                        responseMessage.Status = -1;
                        responseMessage.message.Add("Il servizio ha chiuso la connessione.");
                        return responseMessage;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        received.Add(piece[i]);
                    }

                    string message;
                    if (received.Count >= 4 && received[received.Count - 2] == 0xFF && received[received.Count - 1] == 0xFE &&
                        this.tcpClient.Available == 0 && Split(received.ToArray(), isTwoFrames, ref buffer, out message))
                    {
                        responseMessage.Status = 0;
                        responseMessage.message.Add(message);
                        return responseMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nella ricezione dal servizio. " + ex.Message);
                return responseMessage;
            }
        }

        /// <summary>
        /// The class frame may itself hold FF FE, so each place where one frame ends and the next
        /// begins (FF FE FF FE) is tried from the end, and the message frame is the first tail that
        /// reads as the service's ASCII text, encrypted or (replies sent in clear) plain. A reply of
        /// a single frame is a message without class part.
        /// </summary>
        private bool Split(byte[] reply, bool isTwoFrames, ref byte[] buffer, out string message)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                bool isPlain = pass == 1;
                if (isTwoFrames)
                {
                    for (int k = reply.Length - 4; k >= 4; k--)
                    {
                        if (reply[k - 2] == 0xFF && reply[k - 1] == 0xFE && reply[k] == 0xFF && reply[k + 1] == 0xFE &&
                            TryReadText(Slice(reply, k + 2, reply.Length - 2), isPlain, out message))
                        {
                            buffer = Slice(reply, 2, k - 2);
                            return true;
                        }
                    }
                }
                if (reply[0] == 0xFF && reply[1] == 0xFE && TryReadText(Slice(reply, 2, reply.Length - 2), isPlain, out message))
                {
                    buffer = isTwoFrames ? new byte[0] : Slice(reply, 2, reply.Length - 2);
                    return true;
                }
            }
            message = null;
            return false;
        }
        private bool TryReadText(byte[] body, bool isPlain, out string message)
        {
            message = null;
            byte[] text = body;
            if (!isPlain)
            {
                if (body.Length == 0)
                {
                    return false;
                }
                try
                {
                    text = new Serialization().Decrypt(body, this.constants.BrandName);
                }
                catch
                {
                    return false;
                }
                if (text == null)
                {
                    return false;
                }
            }
            foreach (byte b in text)
            {
                if ((b < 0x20 || b > 0x7E) && b != 0x0D && b != 0x0A && b != 0x09)
                {
                    return false;
                }
            }
            message = Encoding.ASCII.GetString(text);
            return true;
        }
        private static byte[] Slice(byte[] source, int start, int end)
        {
            byte[] slice = new byte[Math.Max(0, end - start)];
            Array.Copy(source, start, slice, 0, slice.Length);
            return slice;
        }
        #endregion
    }
}
