/*
 * Sends one serialized object over a named pipe and raises DataReceived for each answer object the
 * server returns. SendData serializes into the message field and then calls SendAndReceive.
 * SendAndReceive connects, answers the opening prompt, and sends the message and the end marker.
 * It then reads strings until the end marker comes back. Any exception during this exchange makes
 * SendData return false.
 */
using System.IO.Pipes;

namespace TORVIRIA.Modules.Networking
{
    public class NamedPipeClient : NamedPipe
    {
        public delegate void DataReceivedEventargs(object ReceivedData, object indentifiert = null);

        public event DataReceivedEventargs DataReceived;

        /// <summary>
        /// Raised on the thread that runs SendAndReceive; the identifier passed from this class is
        /// always null.
        /// </summary>
        protected void OnDataReceived(object data, object identifier = null)
        {
            if (DataReceived != null)
            {
                DataReceived(data, identifier);
            }
        }



        private string pipeName;
        private string hostName;
        /// <summary>"." for current computer, or "127.0.0.1" </summary>
        public NamedPipeClient(string PipeName, string HostName = "localhost")
        {
            pipeName = PipeName;
            hostName = HostName;
        }
        private string message = "";
        public bool SendData(object data)
        {
            try
            {

                this.message = base.ToString(data);
                this.SendAndReceive();
            }
            catch
            {

                return false;
            }
            return true;
        }

        public void SendAndReceive()
        {
            // Closed on every path, also when the exchange fails.
            using (NamedPipeClientStream client = new NamedPipeClientStream(hostName, pipeName, PipeDirection.InOut))
            {
                // Waits up to 1200 ms for a free server instance. On timeout the exception ends
                // the exchange, and SendData reports false.
                client.Connect(1200);
                CommonNetworking.StreamString ss = new CommonNetworking.StreamString(client);

                // The reply is sent only if the server opens with the prompt.
                if (ss.ReadString() == "Password")
                {
                    ss.WriteString("YOUR_HANDSHAKE_SECRET");
                }

                if (message != null && message.Length > 0)
                {
                    ss.WriteString(message);
                    // Cleared so that a later SendAndReceive without SendData sends only the end
                    // marker.
                    message = "";
                }
                ss.WriteString("EndofMessage");
            
                string incommingMessage = "";

                do
                {
                    incommingMessage = ss.ReadString();
                    // Empty strings are skipped, so only parsed answer objects reach the handlers.
                    if (incommingMessage.Length > 0 && incommingMessage != "EndofMessage")
                    {
                        OnDataReceived(ToObject(incommingMessage), null);
                    }
                }
                while (incommingMessage != "EndofMessage");
            
                client.Close();
            }
        }

       

        public void Disconnect()
        {
            
        }

        
    }
}
