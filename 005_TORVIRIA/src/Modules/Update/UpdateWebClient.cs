/*
 * WebClient whose requests all use a timeout given in seconds: the default 60 becomes 60000 ms,
 * and GetWebRequest applies it to each request.
 */
namespace TORVIRIA.Modules.Update {
    using System;
    using System.Net;

    public class UpdateWebClient : WebClient {
        public UpdateWebClient(int _Timeout = 60) {
            this.Timeout = _Timeout * 1000;
        }

        protected override WebRequest GetWebRequest(Uri address) {
            WebRequest w = base.GetWebRequest(address);
            w.Timeout = this.Timeout;
            return w;
        }

        public int Timeout { get; set; }
    }
}
