/*
 * Exercises the networking module on the local machine. It covers a TCP server and client that
 * exchange one object through an answer callback, and a TCP server hosted in a BackgroundWorker
 * that stops on cancellation. It also covers named pipe servers that answer, outlast an aborted
 * client and stay silent once stopped, the chunked framing of strings and objects, and the port
 * helpers. Servers run on a task or worker while the test thread acts as the client. Each end is
 * awaited with a timeout, so a server that never stops fails the test instead of hanging it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using TORVIRIA.Modules.Networking;
using Xunit;

namespace Tests
{
    public class NetworkingTests
    {
        /// <summary>
        /// Returns whatever the client's DataReceived handler captured during SendData, so it is
        /// non-null only if the answer arrives before SendData returns. Each call adds another
        /// handler to the client, which is why every exchange here uses a new client.
        /// </summary>
        private static object Exchange(TCPSocketClient client, object message)
        {
            object answer = null;
            client.DataReceived += (data, id) => answer = data;
            client.SendData(message);
            return answer;
        }

        [Fact]
        public void TcpServerAnswersTheClientAndStopsAfterDisconnect()
        {
            var server = new TCPSocketServer();
            object received = null;
            // Start runs on a task so the test thread is free to act as client. The handler fills
            // the answer through the out parameter and calls Disconnect from inside, so the server
            // is expected to finish after this single client.
            Task serving = Task.Run(() => server.Start((object message, out object answer) =>
            {
                received = message;
                answer = "Antwort auf " + message;
                server.Disconnect();
            }));

            object reply = Exchange(new TCPSocketClient("127.0.0.1", server.ServerPort), "Hallo");

            Assert.Equal("Hallo", received);
            Assert.Equal("Antwort auf Hallo", reply);
            // The ten-second bound turns a server that ignores Disconnect into a failed assertion
            // rather than a hung run.
            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void TcpServerInAWorkerStopsAfterCancelAndTheNextClient()
        {
            var server = new TCPSocketServer();
            // CancelAsync throws unless WorkerSupportsCancellation is set, and the handler below
            // calls it.
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            var stopped = new ManualResetEventSlim();
            RunWorkerCompletedEventArgs completed = null;
            // The second client asks for the cancellation, so the server stops after exactly that client.
            worker.DoWork += (s, e) => server.Start((object message, out object answer) =>
            {
                if ((int)message == 2) worker.CancelAsync();
                // Answers with the message plus one, so 1 yields 2 and 2 yields 3, as asserted
                // below.
                answer = (int)message + 1;
            }, worker);
            // Error is null here only if Start returned normally instead of throwing out of
            // DoWork.
            worker.RunWorkerCompleted += (s, e) => { completed = e; stopped.Set(); };
            worker.RunWorkerAsync();

            // The order matters: the first client leaves the server running, and the second
            // triggers the cancellation the server must notice after answering.
            Assert.Equal(2, Exchange(new TCPSocketClient("127.0.0.1", server.ServerPort), 1));
            Assert.Equal(3, Exchange(new TCPSocketClient("127.0.0.1", server.ServerPort), 2));

            Assert.True(stopped.Wait(TimeSpan.FromSeconds(10)));
            Assert.Null(completed.Error);
        }

        [Fact]
        public void NamedPipeServerAnswersTheClient()
        {
            // The GUID suffix gives each run its own pipe name, so no earlier or parallel server
            // can answer.
            string name = "NetworkingTests" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeServer(name);
            // The server replies with whatever the handler puts into AnswerMessage, here the
            // received string in upper case.
            server.DataReceived += (s, e) => e.AnswerMessage = ((string)e.ReceivedMessage).ToUpper();
            server.Start();
            try
            {
                var client = new NamedPipeClient(name, ".");
                object answer = null;
                client.DataReceived += (data, id) => answer = data;

                Assert.True(client.SendData("flüstern"));
                Assert.Equal("FLÜSTERN", answer);
                // A pipe name with no server behind it must yield false rather than an exception.
                Assert.False(new NamedPipeClient(name + "x", ".").SendData("niemand"));

                // A client that leaves during the exchange does not stop the server; it is back
                // once it has closed that client's pipe.
                using (var leaving = new System.IO.Pipes.NamedPipeClientStream(".", name, System.IO.Pipes.PipeDirection.InOut))
                    leaving.Connect(1200);
                // Up to 50 tries 100 ms apart, about five seconds, give the server time to recover
                // from the aborted connection before the assertion.
                for (int attempt = 0; attempt < 50 && !client.SendData("danach"); attempt++)
                    Thread.Sleep(100);
                Assert.Equal("DANACH", answer);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void StoppedNamedPipeServerAnswersNoClient()
        {
            string name = "NetworkingTests" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeServer(name);
            int received = 0;
            // Interlocked because the handler may run on a server thread; the count must stay zero
            // across all rounds.
            server.DataReceived += (s, e) => Interlocked.Increment(ref received);

            // Ten start and stop cycles on the same name check that each Stop leaves nothing
            // listening that a later client could reach.
            for (int round = 0; round < 10; round++)
            {
                server.Start();
                server.Stop();
                Assert.False(new NamedPipeClient(name, ".").SendData("nach dem Stopp"));
            }
            Assert.Equal(0, received);
        }

        [Fact]
        public void StreamStringCarriesTextsLongerThanOneChunk()
        {
            // 40 repetitions of a 23-character phrase give 920 characters, or 1000 UTF-8 bytes
            // because ü and ß take two bytes each.
            string text = string.Concat(Enumerable.Repeat("Grüße aus der Leitung. ", 40));
            var stream = new MemoryStream();
            var writer = new CommonNetworking.StreamString(stream);

            writer.WriteString(text);
            // A zero-length record after the long one checks that the framing of the first ends
            // exactly where the second begins.
            writer.WriteString("");
            stream.Position = 0;
            // A fresh reader on the rewound stream shows that the bytes alone carry the framing,
            // with no state kept in the writer.
            var reader = new CommonNetworking.StreamString(stream);

            Assert.Equal(text, reader.ReadString());
            Assert.Equal("", reader.ReadString());
        }

        /// <summary>
        /// Derives from CommonNetworking only to reach ToByteList and ToObject from inside the
        /// type.
        /// </summary>
        private class Chunks : CommonNetworking
        {
            public object RoundTrip(object data) { return ToObject(ToByteList(data)); }
        }

        [Fact]
        public void ObjectsSplitIntoChunksReadBack()
        {
            string text = new string('x', 3000);
            Assert.Equal(text, new Chunks().RoundTrip(text));
        }

        [Fact]
        public void PortsWellKnownAndUnusedPrivate()
        {
            Assert.True(TCPSocket.IsPortWellKnown(3306));
            Assert.False(TCPSocket.IsPortWellKnown(3307));

            // The port must lie in the dynamic and private range, be reported unused, and appear
            // as the local port of no active TCP connection.
            int port = TCPSocket.GetUnusedPrivatePort();
            Assert.InRange(port, 49152, 65535);
            Assert.False(TCPSocket.IsPortInUse(port));
            Assert.DoesNotContain(port, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Select(c => c.LocalEndPoint.Port));
        }
    }
}
