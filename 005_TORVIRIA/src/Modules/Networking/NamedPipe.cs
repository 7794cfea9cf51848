/*
 * Base for the pipe server, holding its pipe name.
 */
using System.IO.Pipes;

namespace TORVIRIA.Modules.Networking
{
    public class NamedPipe : CommonNetworking
    {
        public string Pipename { get; internal set; }
    }
}
