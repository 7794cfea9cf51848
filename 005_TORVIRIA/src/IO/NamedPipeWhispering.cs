/*
 * Lets one process send a short target-and-parameters message to a running instance of the same
 * application over a named pipe. Each instance starts a pipe server named from the identifier,
 * user name and process id. It records that pipe name and its process id in a per-user registry
 * key derived from the identifier alone, encrypted with a password also derived from it.
 * SendWhisper rebuilds the same key and password from the identifier, reads the pipe name and
 * sends the message as XML. The receiver deserializes it and raises WhisperReceived.
 */
using System;
using System.Diagnostics;

using TORVIRIA.Modules.Networking;

namespace TORVIRIA.IO
{
    public class NamedPipeWhispering
    {
        #region "const"

        private NamedPipeServer Server = null;

        #endregion "const"

        #region "Storage Props"

        /// <summary>
        /// The key path ends in a hash of the identifier, so every instance and sender using the
        /// same identifier share one key.
        /// </summary>
        private static RegistryStorage GetRegStorage(string Identifier, string Password)
        {
            return new RegistryStorage(RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\NamedPipeWhispering\" + Crypt.GetSHA1Hash(Identifier), Password);
        }

        private static string BuildPassword(string Identifier)
        {
            return Crypt.GetSHA512Hash(Identifier + "TORVIRIA.IO.NamedPipeWhispering");
        }

        private NamePipeParameters Parameters { get; set; }

        #endregion "Storage Props"

        #region "EventHandler "

        public delegate void NamePipeWhisperHandler(object sender, NamePipeWhisperEventArgs e);

        public event NamePipeWhisperHandler WhisperReceived;

        #endregion "EventHandler "

        #region "ctor"

        public NamedPipeWhispering(string _AppIdentifier)
        {
            this.Identifier = _AppIdentifier;

            // Identifier must be set before this line, since both the key path and CryptoPassword
            // are derived from it.
            RegStorage = GetRegStorage(Identifier, CryptoPassword);
            Parameters = new NamePipeParameters(RegStorage);

            // Each new instance overwrites the stored pipe name, so whispers reach the instance
            // that started last.
            Parameters.Pipename = Crypt.GetSHA1Hash(Identifier + Environment.UserName + Process.GetCurrentProcess().Id.ToString());
            Parameters.ProcessId = Process.GetCurrentProcess().Id.ToString();

            Server = new NamedPipeServer(Parameters.Pipename, 10);
            Server.DataReceived += Server_DataReceived;
            Server.Start();

            // The server is stopped when the process exits.
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            if (null != Server)
                Server.Stop();
        }

        #endregion "ctor"

        #region "Props"

        /// <summary>
        /// Identifier der Anwendung
        /// </summary>
        public string Identifier { get; internal set; }

        /// <summary>
        /// Referenz zur RegistryStorage
        /// </summary>
        private RegistryStorage RegStorage;

        /// <summary>
        /// Verschlüsselungspasswpord (abgeleitet vom Identifier)
        /// </summary>
        private string CryptoPassword { get { return BuildPassword(Identifier); } }

        #endregion "Props"

        #region "internal Worker"

        private void Server_DataReceived(object sender, CommonNetworking.NetworkDataReceivedEventArgs e)
        {
            // Non-string messages and strings that fail to deserialize are ignored without notice.
            if (!(e.ReceivedMessage is string))
                return;

            string _IncommingString = e.ReceivedMessage as string;

            NamePipeWhisperXmlItem _XMLItem = null;

            try
            {
                _XMLItem = Xml.SerializeFromString<NamePipeWhisperXmlItem>(_IncommingString);
            }
            catch
            {
                return;
            }

            if (null != WhisperReceived)
                WhisperReceived(this, new NamePipeWhisperEventArgs(_XMLItem.Target, _XMLItem.Parameters));
        }

        #endregion "internal Worker"

        #region "static Worker"

        /// <summary>
        /// Sendet einen String-Flüsterruf
        /// </summary>
        /// <param name="_Target">Zielblock in der Empfangsroutine</param>
        /// <param name="_Parameters">Parameter für den Zielblock</param>
        public static void SendWhisper(string AppIdentifier, string _Target, string _Parameters)
        {
            // Rebuilds the receiver's registry storage from the identifier alone and so reads the
            // pipe name the latest instance stored.
            NamePipeParameters _NamePipeParameters = new NamePipeParameters(GetRegStorage(AppIdentifier, BuildPassword(AppIdentifier)));

            var _XMLItem = new NamePipeWhisperXmlItem() { Target = _Target, Parameters = _Parameters };
            string _WhisperString = Xml.SerializeObject(_XMLItem);
            NamedPipeClient client = new NamedPipeClient(_NamePipeParameters.Pipename, "localhost");

            client.SendData(_WhisperString);

            client.Disconnect();
        }

        #endregion "static Worker"
    }
}
