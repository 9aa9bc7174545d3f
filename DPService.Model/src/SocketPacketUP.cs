/*
 * Holds the state of one socket connection: the socket, a client number, a fixed 2048-byte
 * DataBuffer, a separate DataBufferTotal, and a flag for whether reception has started.
 */
using System;
using System.Net.Sockets;


namespace DPService.Model
{
    public class SocketPacketUP
    {
        private Socket currentSocket;

        public Socket CurrentSocket
        {
            get { return currentSocket; }
            set { currentSocket = value; }
        }
        
        private int clientNumber;

        public int ClientNumber
        {
            get { return clientNumber; }
            set { clientNumber = value; }
        }

        /// <summary>
        /// Starts at 2048 bytes; the constructor leaves it unchanged.
        /// </summary>
        private byte[] dataBuffer = new byte[2048];

        public byte[] DataBuffer
        {
            get { return dataBuffer; }
            set { dataBuffer = value; }
        }
        private byte[] dataBufferTotal = new byte[0]; //buffer totale di dati

        public byte[] DataBufferTotal
        {
            get { return dataBufferTotal; }
            set { dataBufferTotal = value; }
        }

        private bool isReceptionStarted;

        public bool IsReceptionStarted
        {
            get { return isReceptionStarted; }
            set { isReceptionStarted = value; }
        }

        /// <summary>
        /// DataBufferTotal gets a fresh copy of bufferTotal, so later writes to the caller's array
        /// do not reach this packet. The DataBufferTotal setter, by contrast, stores the given
        /// reference as is. A null bufferTotal throws when its Length is read.
        /// </summary>
        public SocketPacketUP(System.Net.Sockets.Socket socket, int clientNumber, byte[] bufferTotal,bool isReceptionStarted)
        {
            this.CurrentSocket = socket;
            this.ClientNumber = clientNumber;
            this.dataBufferTotal = new byte[bufferTotal.Length];
            Array.Copy(bufferTotal, 0, this.dataBufferTotal, 0, bufferTotal.Length);
            this.IsReceptionStarted = isReceptionStarted;
        }
    }
}
