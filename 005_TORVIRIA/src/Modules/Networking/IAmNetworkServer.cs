/*
 * Contract for network servers that can be started and stopped.
 */
using System.Net.Sockets;

namespace TORVIRIA.Modules.Networking{
  interface IAmNetworkServer{
    void Start();
    void Stop();
  }
}
