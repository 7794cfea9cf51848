/*
 * Runs the same exchange as the pipe client over a TCP socket. It connects to the host and port,
 * answers the prompt, sends the serialized object and the end marker, then raises DataReceived for
 * each answer until the end marker. Unlike the pipe client, SendData lets connection and protocol
 * exceptions reach the caller.
 */
using System.IO;
using System.Net.Sockets;

namespace TORVIRIA.Modules.Networking
{
    #region " TCP Protocol Client"
    public class TCPSocketClient : TCPSocket
    {
        private string hostName;
        private int port;
        public TCPSocketClient(string HostName, int _Port)
        {
            hostName = HostName;
            port = _Port;
        }

        string message = "";

        public void SendData(object data)
        {

            message = ToString(data);
            SendAndReceive();

        }

        public void SendAndReceive()
        {
            // The socket is closed on every path, also when the exchange fails; the stream does not
            // own it.
            using (Socket TcpSocket = new Socket(AddressFamily.InterNetwork,
                                      SocketType.Stream,
                                      ProtocolType.Tcp))
            {
                // TCPSocketServer listens on the loopback address only, so it is reachable through
                // the local host alone.
                TcpSocket.Connect(hostName, port);
                // Created without taking ownership of the socket, so closing the stream leaves the
                // socket to the using block.
                NetworkStream stream = new NetworkStream(TcpSocket);
                CommonNetworking.StreamString ss = new StreamString(stream);

                if (ss.ReadString() == "Password")
                {
                    ss.WriteString("YOUR_HANDSHAKE_SECRET");
                }

                if (message != null && message.Length > 0)
                {
                    ss.WriteString(message);
                    // Cleared so a repeated SendAndReceive sends only the end marker.
                    message = "";
                }
                ss.WriteString("EndofMessage");

                string incommingMessage = "";

                do
                {
                    incommingMessage = ss.ReadString();
                    if (incommingMessage.Length > 0 && incommingMessage != "EndofMessage")
                    {
                        OnDataReceived(ToObject(incommingMessage), null);
                    }
                }
                while (incommingMessage != "EndofMessage");


            
                stream.Close();
                TcpSocket.Disconnect(true);
                TcpSocket.Close();
            }

        }
        public void Disconnect()
        {

        }
    }
    #endregion
}
