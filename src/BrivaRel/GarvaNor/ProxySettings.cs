/*
 * Holds one proxy configuration: an on/off switch, an optional user, domain and password, and a
 * host and port together with a flag saying whether they are given explicitly.
 */
using System;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// The proxy the licence calls go through (PersistedApplicationSettings.ProxySettings).
    /// Proxy_Password is kept AES-encrypted (Common.EncryptStringAES); "" means none.
    /// </summary>
    [Serializable]
    public class ProxySettings
    {
        /// <summary>
        /// A new object has the proxy off, every string "", no explicit host, and port 0.
        /// </summary>
        public ProxySettings()
        {
            this.Use_Proxy = false;
            this.Proxy_User = "";
            this.Proxy_Domain = "";
            this.Proxy_Password = "";
            this.Proxy_SpecifyHostAndPort = false;
            this.Proxy_Host = "";
            this.Proxy_Port = 0;
        }

        public bool Use_Proxy { get; set; }
        public string Proxy_User { get; set; }
        public string Proxy_Domain { get; set; }
        public string Proxy_Password { get; set; }
        public bool Proxy_SpecifyHostAndPort { get; set; }
        public string Proxy_Host { get; set; }
        public int Proxy_Port { get; set; }
    }
}
