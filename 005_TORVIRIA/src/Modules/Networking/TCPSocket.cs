using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace TORVIRIA.Modules.Networking
{
    /// <summary>
    /// Shared TCP helpers for port lookup, plus the event that both the TCP client and server raise
    /// for received data.
    /// </summary>
    public class TCPSocket : CommonNetworking
    {
        public delegate void DataReceivedEventargs(object ReceivedData, object indentifiert = null);

        public event DataReceivedEventargs DataReceived;

        protected void OnDataReceived(object data, object identifier = null)
        {
            if (DataReceived != null)
            {
                DataReceived(data, identifier);
            }
        }

        #region " Well known ports "
        static int[] WellKnownPorts = 
        {
        #region Register Services
            7, // Echo
            20, // FTP Data Transfer
            21,  //FTP Server
            22, //SSH
            23, //Telnet
            25, //SMTP Send Mail
            53, //DNS DomainNameServer
            67, // DHCP Server, oder Bootstrap Protocol Server
            70, // Gopher Server
            80, // HTTP WWW
            110, //POP3 Post Office Protocol v3 Mail Server
            143, // IMAP Internet Mail Access Protocol, Arrival Mail
            443, //HTTPS https, secured WWW
            515, // Line Printer Daemon
            548, //File sharing via Apple Filing Protocol
            993, //IMAP secured
            995, //POP3 secured
            1433,//Remote Database Access Microsoft SQL Datenbank(MS-SQL)
            1521,//Remote Database Access Oracle
            1723,//VPN Verbindung (PPTP)
            3050,//Remote Database Interbase
            3306,//Remote Database Access MySQL Datenbank
            3389,//Remote Desktop Protocol RDP
            5190,//OSCAR protocol (used by AOL's AIM and ICQ software products)
            5432,//Remote Database Access PostgreSQL Datenbank
            5984,//Remote Database Access CouchDB
            6667,//IRC Internet relay chat
            8080 //HTTP Alternative
       

        #endregion
        };

        public static bool IsPortWellKnown(int Port)
        {
            return WellKnownPorts.ToList().Contains(Port);
        }
        #endregion


        /// <summary>
        /// Checks only the local ports of active TCP connections; a listening socket with no
        /// connection is not reported.
        /// </summary>
        public static bool IsPortInUse(int Port)
        {
            //Alle offenen Ports in den `activeConn` schieben
            var activeConn = IPGlobalProperties.GetIPGlobalProperties()
                                    .GetActiveTcpConnections();

            bool Result = false;
            foreach (var conn in activeConn)
            {
                //Wenn der aktuelle `Port` in dem Array von offenen Ports enthalten ist, dann ist der Port bereits belegt
                if (conn.LocalEndPoint.Port == Port)
                {
                    Result = true; //Port is in use.
                    break;
                }
            }

            return Result;
        }

        #region TCP Port Search
        /// <summary>
        /// Finde die temporär gültige Portnummer des TCP 
        /// </summary>
        public static int GetUnusedPrivatePort()
        {
            // Returns -1 when every port from 49152 to 65535 is in use.
            int[] ActivePrivatePorts = TCPSocket.GetUnusedPrivatePorts();

            if (ActivePrivatePorts.Length > 0)
            {
                return ActivePrivatePorts[0];
            }
            return -1;
        }
        /// <summary>
        /// Finde die temporär gültigen Portnummern des TCP 
        /// </summary>
        public static int[] GetUnusedPrivatePorts()
        {
            List<int> UnusedPrivatePorts = new List<int>();
            #region Alle Ports der Range 49152 -65535 finden
            // 49152 to 65535 is the IANA dynamic port range, which is 16384 candidates.
            for (int iPort = 49152; iPort <= 65535; iPort++)
            {
                UnusedPrivatePorts.Add(iPort);
            }
            #endregion
            #region Remove used Ports from UnusedPrivatePorts-List
            // Only connections are counted, so a port that is just listening can still be returned
            // as unused.
            var ListUsedIPPorts =
                    from p in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                    where p.LocalEndPoint.Port >= 49152
                    select p.LocalEndPoint.Port;

            foreach (int iPort in ListUsedIPPorts)
            {
                UnusedPrivatePorts.Remove(iPort);
            }
            #endregion

            return UnusedPrivatePorts.ToArray<int>();
        }
        #endregion
        /// <summary>
        /// This method handles the response from a TCP Server.
        /// </summary>
        protected void DataReceivedTrigger(List<byte[]> ReceivedData)
        {
            OnDataReceived(ToObject(ReceivedData));
        }
    }
}
