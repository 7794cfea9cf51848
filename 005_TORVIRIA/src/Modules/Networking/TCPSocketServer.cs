/*
 * Accepts TCP clients on the loopback address and answers each with a result computed by a
 * delegate the caller supplies. The constructor binds and starts the listener, so clients can
 * queue before Start is called. Start then blocks its thread and serves one client per loop pass,
 * using the same prompt, reply check, joined message and end marker as the pipe server.
 * Disconnect, or cancellation of the given BackgroundWorker, ends the loop after the current
 * client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;

namespace TORVIRIA.Modules.Networking
{
    #region " TCP Protocol Server"
    public class TCPSocketServer : TCPSocket
    {
        public delegate void ResultCalculationEventArgs(object ReceivedMessage, out object ResultMessageToTransmit);

        object identifier;

        public TCPSocketServer(int Port = -1, object _Identifier = null)
        {
            identifier = _Identifier;
            // -1 picks the first free port from 49152 upward through GetUnusedPrivatePort;
            // ServerPort exposes the number chosen.
            serverPort = (Port == -1) ? TCPSocket.GetUnusedPrivatePort() : Port;

            ServerSocketListener = new TcpListener(IPAddress.Loopback, serverPort);

            ServerSocketListener.Start();
        }

        public virtual int ServerPort { get { return serverPort; } }

        public virtual object Identifier { get { return identifier; } }

        private BackgroundWorker BThread;

        public void Start(ResultCalculationEventArgs ResultCalculation, BackgroundWorker backgroundWorker)
        {
            // Kept so the loop also stops once this worker's cancellation is pending.
            BThread = backgroundWorker;

            Start(ResultCalculation);
        }


        private bool DisconnectRequested;

        private int serverPort;

        private NetworkStream ServerSocketNetworkStream;

        private TcpListener ServerSocketListener;

        /// <summary>
        /// Start function of an TCP-Server
        /// </summary>
        public void Start(ResultCalculationEventArgs ResultCalculation)
        {
            // Each pass serves one client; the next client is accepted in the next pass.
            do
            {
                //Server connection aktzeptieren...
                //Accept a TCP connection on the server

                ServerSocketNetworkStream = ServerSocketListener.AcceptTcpClient().GetStream();

                CommonNetworking.StreamString ss = new CommonNetworking.StreamString(ServerSocketNetworkStream);
                ss.WriteString("Password");


                if (ss.ReadString() == "YOUR_HANDSHAKE_SECRET")
                {
                    string message = "";
                    string IncommingMessage = "";
                    do
                    {
                        message += IncommingMessage;
                        IncommingMessage = ss.ReadString();
                    }
                    while (IncommingMessage != "EndofMessage");

                    Object Result = null;
                    // The delegate's out value is the answer; null sends only the end marker.
                    // Exceptions from parsing or from the delegate leave Start, because nothing
                    // here catches them.
                    ResultCalculation(ToObject(message), out Result);
                    if (Result != null)
                    {
                        ss.WriteString(ToString(Result));
                    }
                    ss.WriteString("EndofMessage");

                }



                ServerSocketNetworkStream.Close();
            }
            #region " #Disconnect Process "
            // Stops after this client when Disconnect or the worker's cancellation was asked for.
            while (!DisconnectRequested && (BThread == null || !BThread.CancellationPending));
            #endregion
        }

        public void Disconnect()
        {

            DisconnectRequested = true;

            // Stopping the listener makes a blocked AcceptTcpClient throw a SocketException, and
            // that exception ends Start.
            ServerSocketListener.Stop();
        }
    }
    #endregion
}
