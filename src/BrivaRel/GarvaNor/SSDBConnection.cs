/*
 * Describes one SQL Server connection and turns it into a SqlClient connection string. The
 * settings choose among a Windows login, Azure AD interactive sign-in and a SQL Server login.
 * GetConnectionString builds the string from them, taking the password from the object or from its
 * argument. The copy constructor copies every setting except the cached list of databases.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDBConnection
    {
        /// <summary>
        /// Windows uses integrated security; SQLServer uses a user name, and
        /// AuthenticationTypeIsAzureAD then decides between Azure AD interactive sign-in and a user
        /// name with password.
        /// </summary>
        public enum AuthenticationTypes : int
        {
            Windows,
            SQLServer
        }

        /// <summary>
        /// Defaults: Windows login, no database, no encryption, a 15-second connect timeout, an
        /// execution timeout of 30, and ServerEdition NotDetected.
        /// </summary>
        public SSDBConnection()
        {
            this.SQLServerName = "";
            this.DefaultDatabase = "";
            this.AuthenticationType = AuthenticationTypes.Windows;
            this.AuthenticationTypeIsAzureAD = false;
            this.SQLUserName = "";
            this.SQLPassword = "";
            this.SQLSavePassword = false;
            this.EncryptConnection = false;
            this.TrustServerCertificate = false;
            this.iConnectionTimeout = 15;
            this.iExecutionTimeout = 30;
            this.ServerEdition = SQLServerEditions.NotDetected;
        }

        /// <summary>
        /// Copies each setting field by field; LstDatabasesAndTablesOnServer is not copied, so it
        /// is null on the copy.
        /// </summary>
        public SSDBConnection(SSDBConnection objDBConnectionToCopyFrom)
        {
            this.SQLServerName = objDBConnectionToCopyFrom.SQLServerName;
            this.DefaultDatabase = objDBConnectionToCopyFrom.DefaultDatabase;
            this.AuthenticationType = objDBConnectionToCopyFrom.AuthenticationType;
            this.AuthenticationTypeIsAzureAD = objDBConnectionToCopyFrom.AuthenticationTypeIsAzureAD;
            this.SQLUserName = objDBConnectionToCopyFrom.SQLUserName;
            this.SQLPassword = objDBConnectionToCopyFrom.SQLPassword;
            this.SQLSavePassword = objDBConnectionToCopyFrom.SQLSavePassword;
            this.EncryptConnection = objDBConnectionToCopyFrom.EncryptConnection;
            this.TrustServerCertificate = objDBConnectionToCopyFrom.TrustServerCertificate;
            this.iConnectionTimeout = objDBConnectionToCopyFrom.iConnectionTimeout;
            this.iExecutionTimeout = objDBConnectionToCopyFrom.iExecutionTimeout;
            this.ServerEdition = objDBConnectionToCopyFrom.ServerEdition;
        }

        public string SQLServerName { get; set; }
        public string DefaultDatabase { get; set; }

        public AuthenticationTypes AuthenticationType { get; set; }
        /// <summary>
        /// GetConnectionString reads this only when AuthenticationType is SQLServer; with Windows
        /// it has no effect.
        /// </summary>
        public bool AuthenticationTypeIsAzureAD { get; set; }

        public string SQLUserName { get; set; }
        /// <summary>
        /// Goes into the connection string only when SQLSavePassword is true; otherwise the
        /// caller's password is used.
        /// </summary>
        public string SQLPassword { get; set; }
        public bool SQLSavePassword { get; set; }

        public bool EncryptConnection { get; set; }
        public bool TrustServerCertificate { get; set; }

        /// <summary>
        /// Written as Connect Timeout; iExecutionTimeout does not appear in the connection string.
        /// </summary>
        public int iConnectionTimeout { get; set; }
        public int iExecutionTimeout { get; set; }

        public SQLServerEditions ServerEdition { get; set; }

        // The databases on the server with their tables and views, as the last listing read them (null until then).
        public List<DatabaseInfo> LstDatabasesAndTablesOnServer { get; set; }

        /// <summary>
        /// Builds the string in a fixed order: Data Source, optional Initial Catalog, the login
        /// part, Encrypt, optional TrustServerCertificate, Connect Timeout, then Pooling=false with
        /// no trailing semicolon. Example: server "srv", no database, Windows login and other
        /// defaults give "Data Source=srv;Integrated Security=True;Encrypt=False;Connect
        /// Timeout=15;Pooling=false". The argument is read only for a SQL Server login whose
        /// password is not saved.
        /// </summary>
        public string GetConnectionString(string strPasswordIfNotSavedInDocument)
        {
            string strConnectionString = "";

            strConnectionString = strConnectionString + "Data Source=" + SQLServerName + ";";
            // An empty DefaultDatabase leaves Initial Catalog out, so the login's default database
            // on the server applies.
            if (DefaultDatabase.Length > 0)
            {
                strConnectionString = strConnectionString + "Initial Catalog=" + DefaultDatabase + ";";
            }

            if (this.AuthenticationType == AuthenticationTypes.Windows)
            {
                strConnectionString = strConnectionString + "Integrated Security=True;";
            }
            else if (this.AuthenticationTypeIsAzureAD)
            {
                // Azure AD interactive sign-in sends only the user name; no password is added,
                // whatever SQLSavePassword says.
                strConnectionString = strConnectionString + "Authentication=Active Directory Interactive;";
                strConnectionString = strConnectionString + "User ID=" + SQLUserName + ";";
            }
            else
            {
                strConnectionString = strConnectionString + "User ID=" + SQLUserName + ";";
                if (this.SQLSavePassword == true)
                {
                    strConnectionString = strConnectionString + "Password=" + SQLPassword + ";";
                }
                else
                {
                    strConnectionString = strConnectionString + "Password=" + strPasswordIfNotSavedInDocument + ";";
                }
            }

            // bool.ToString yields "True" or "False", and the connection string accepts both.
            strConnectionString = strConnectionString + "Encrypt=" + EncryptConnection.ToString() + ";";
            // TrustServerCertificate is written only when true, so a false value leaves the
            // driver's own default in force.
            if (TrustServerCertificate == true)
            {
                strConnectionString = strConnectionString + "TrustServerCertificate=" + TrustServerCertificate.ToString() + ";";
            }

            strConnectionString = strConnectionString + "Connect Timeout=" + this.iConnectionTimeout.ToString() + ";";

            // Every string this method builds turns pooling off, so each open makes a new physical
            // connection.
            strConnectionString = strConnectionString + "Pooling=false";

            return strConnectionString;
        }
    }
}
