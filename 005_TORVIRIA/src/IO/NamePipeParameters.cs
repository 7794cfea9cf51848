/*
 * Exposes two string entries, Pipename and ProcessId, kept in a given RegistryStorage. Every get
 * and set goes straight to that storage, so values are shared by all instances using the same key.
 */
namespace TORVIRIA.IO
{
    /// <summary>
    /// Speichert dynamisch die Parameter einer PipeServerBoostartung
    /// </summary>
    public class NamePipeParameters
    {
        private RegistryStorage RegStorage;

        public NamePipeParameters(RegistryStorage _RegStorage)
        {
            RegStorage = _RegStorage;
        }

        public string Pipename
        {
            get { return RegStorage["Pipename"]; }
            set { RegStorage["Pipename"] = value; }
        }

        public string ProcessId
        {
            get { return RegStorage["ProcessId"]; }
            set { RegStorage["ProcessId"] = value; }
        }
    }
}
