/*
 * Serves named-pipe clients one at a time without blocking the caller. Start creates a server
 * stream and begins an asynchronous wait. ClientConnectedCallback then completes the wait, sends
 * the prompt and checks the reply. It joins the strings up to the end marker into one XML text,
 * raises DataReceived, and writes back the handler's AnswerMessage and the end marker. The stream
 * is then closed and Start runs again for the next client. Stop clears ServerStream before closing
 * it, and the callback reads that field to tell a stop from a connection.
 */
using System;
using System.IO.Pipes;

namespace TORVIRIA.Modules.Networking
{
    /// <summary>
    /// Asynchronous named pipe server
    /// </summary>
    public class NamedPipeServer : NamedPipe, IAmNetworkServer
    {
        #region " Class Start/Stop "
        /// <summary>
        /// Passed as the maximum number of server instances for this pipe name.
        /// </summary>
        public int MaxThreadCount { get; internal set; }


        public NamedPipeServer(string _Pipename, int _MaxThreadCount = 1)
        {
            Pipename = _Pipename;
            MaxThreadCount = _MaxThreadCount;
        }


        private NamedPipeServerStream ServerStream;

        private IAsyncResult ConnectionWaitHandle;


        /// <summary>
        /// Returns what the handlers left in AnswerMessage; this is null when there is no
        /// subscriber or no handler set it.
        /// </summary>
        private object OnDataReceived(object ReceivedMessage)
        {
            CommonNetworking.NetworkDataReceivedEventArgs e = new CommonNetworking.NetworkDataReceivedEventArgs(ReceivedMessage);

            if (DataReceived != null)
            {
                DataReceived(this, e);
            }
            return e.AnswerMessage;
        }

        public void Start()
        {
            // A pending wait is torn down first, so calling Start twice leaves only one listening
            // stream.
            if (ConnectionWaitHandle != null)
            {
                Stop();
            }

            ServerStream = new NamedPipeServerStream(Pipename, PipeDirection.InOut, MaxThreadCount, PipeTransmissionMode.Byte,
                                                     PipeOptions.Asynchronous);
            // The state string marks callbacks from this wait; ClientConnectedCallback returns at
            // once for any other state.
            ConnectionWaitHandle = ServerStream.BeginWaitForConnection(ClientConnectedCallback, "BWFC");
        }

        public void Stop()
        {

            if (ConnectionWaitHandle != null)
            {
                ConnectionWaitHandle = null;
            }

            if (ServerStream != null)
            {
                // Cleared before the close completes the pending wait, so the callback sees a stopped server.
                NamedPipeServerStream StoppedStream = ServerStream;
                ServerStream = null;
                try
                {

                    StoppedStream.Close();
                    StoppedStream.Dispose();
                }
                catch
                {

                }


            }
        }


        public event NetworkDataReceivedHandler DataReceived;
        #endregion


        // Called when client connects
        private void ClientConnectedCallback(IAsyncResult ar)
        {
            if (!(ar.AsyncState is string && (string)ar.AsyncState == "BWFC"))
            {
                return;
            }

            // Stop closes the stream, which ends the wait without a client; the server stays stopped.
            if (this.ServerStream == null)
            {
                return;
            }

            try
            {
                if (ConnectionWaitHandle != null)
                {

                    // Completes the connection. The handle is then cleared so the Start that
                    // follows this exchange does not call Stop.
                    this.ServerStream.EndWaitForConnection(ConnectionWaitHandle);
                    ConnectionWaitHandle = null;
                }





                CommonNetworking.StreamString streamString = new CommonNetworking.StreamString(this.ServerStream);
                streamString.WriteString("Password");


                // A client that gives a different reply gets no exchange; its stream is just
                // closed in finally.
                if (streamString.ReadString() == "YOUR_HANDSHAKE_SECRET")
                {
                    string message = "";
                    string IncommingMessage = "";
                    do
                    {
                        message += IncommingMessage;
                        IncommingMessage = streamString.ReadString();
                    }
                    while (IncommingMessage != "EndofMessage");


                    // An empty or malformed message makes ToObject throw, which lands in catch, so
                    // no answer or end marker is sent.
                    object Response = OnDataReceived(ToObject(message));
                    if (Response != null)
                    {
                        streamString.WriteString(ToString(Response));
                    }
                    streamString.WriteString("EndofMessage");

                }
            }
            catch
            {
                // Catch the IOException raised if the pipe is broken or disconnected.
                ;
            }
            finally
            {
                // Closed on every path, so Start can make the next instance; Stop may have
                // cleared the field meanwhile.
                NamedPipeServerStream ExchangedStream = this.ServerStream;
                if (ExchangedStream != null)
                {
                    ExchangedStream.Close();
                    ExchangedStream.Dispose();
                }
            }




            // Wait for the next client, unless Stop was called during the exchange.
            if (this.ServerStream != null)
            {
                Start();
            }
        }
    }
}
