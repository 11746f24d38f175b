using System;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// A server (and user) the user connected to, kept in ApplicationSettings.xml so the
    /// connection dialog can offer it again with its authentication and advanced options.
    /// The password itself is never kept here: with SavePasswordOnMachine it is in the
    /// credential store (see SSUsedServersExtensions).
    /// </summary>
    [Serializable]
    public class SSUsedServers
    {
        public SSUsedServers()
        {
            this.SQLServerName = "";
            this.SQLUserName = "";
            this.AuthenticationType = SSDBConnection.AuthenticationTypes.Windows;
            this.AuthenticationTypeIsAzureAD = false;
            this.SavePasswordOnMachine = false;
            this.EncryptConnection = false;
            this.TrustServerCertificate = false;
            this.iConnectionTimeout = 15;
            this.iExecutionTimeout = 30;
            this.DefaultDatabaseForAzure = "";
        }

        public string SQLServerName { get; set; }
        public string SQLUserName { get; set; }

        public SSDBConnection.AuthenticationTypes AuthenticationType { get; set; }
        public bool AuthenticationTypeIsAzureAD { get; set; }

        public bool SavePasswordOnMachine { get; set; }

        public bool EncryptConnection { get; set; }
        public bool TrustServerCertificate { get; set; }

        public int iConnectionTimeout { get; set; }
        public int iExecutionTimeout { get; set; }

        public string DefaultDatabaseForAzure { get; set; }
    }
}
