/*
 * Builds a PostgreSQL connection string from saved settings, choosing the password by auth method.
 * With username and password, the saved password or one supplied by the caller is passed through
 * QuoteValue. With Microsoft Entra, Password holds an access token that GetToken fetches
 * interactively; it is reused until it expires or cannot be read as a JWT. Because a new token is
 * written back into Password, calling GetConnectionString can change the object's state.
 */
using System;
using System.Threading.Tasks;
using Azure.Core;
using Azure.Identity;
using System.IdentityModel.Tokens.Jwt;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDBConnectionPG
    {
        /// <summary>
        /// Defaults: empty host, database and credentials, SSL Mode Require, connect timeout 30,
        /// command timeout 60, username-and-password sign-in, and the password not saved.
        /// </summary>
        public SSDBConnectionPG()
        {
            this.Host = "";
            this.Database = "";
            this.Username = "";
            this.Password = "";
            this.SSLMode = "Require";
            this.IConnectionTimeout = 30;
            this.IExecutionTimeout = 60;
            this.AuthMethod = PostgreSQLAuthMethod.UsernamePassword;
            this.TrustServerCertificate = false;
            this.SQLSavePassword = false;
        }

        /// <summary>
        /// Copies all ten settings, including any Entra token held in Password, so the copy can
        /// keep using it until it expires.
        /// </summary>
        public SSDBConnectionPG(SSDBConnectionPG objDBConnectionToCopyFrom)
        {
            this.Host = objDBConnectionToCopyFrom.Host;
            this.Database = objDBConnectionToCopyFrom.Database;
            this.Username = objDBConnectionToCopyFrom.Username;
            this.Password = objDBConnectionToCopyFrom.Password;
            this.SQLSavePassword = objDBConnectionToCopyFrom.SQLSavePassword;
            this.IConnectionTimeout = objDBConnectionToCopyFrom.IConnectionTimeout;
            this.IExecutionTimeout = objDBConnectionToCopyFrom.IExecutionTimeout;
            this.AuthMethod = objDBConnectionToCopyFrom.AuthMethod;
            this.TrustServerCertificate = objDBConnectionToCopyFrom.TrustServerCertificate;
            this.SSLMode = objDBConnectionToCopyFrom.SSLMode;
        }

        public string Host { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public int IConnectionTimeout { get; set; }
        public int IExecutionTimeout { get; set; }
        public bool SQLSavePassword { get; set; }

        public PostgreSQLAuthMethod AuthMethod{ get; set; }
        public bool TrustServerCertificate { get; set; }
        public string SSLMode { get; set; }

        /// <summary>
        /// strPasswordIfNotSavedInDocument is read only for UsernamePassword when SQLSavePassword
        /// is false; Entra ignores it. Keys come in a fixed order: for example, host h, database d,
        /// user u and saved password p with the defaults give "host=h;database=d;user id=u;SSL
        /// Mode=Require;password=p;COMMAND TIMEOUT=60;CONNECTION TIMEOUT=30;pooling=false".
        /// </summary>
        public string GetConnectionString(string strPasswordIfNotSavedInDocument)
        {
            string strConnectionString = "";

            strConnectionString = strConnectionString + "host=" + Host + ";";
            strConnectionString = strConnectionString + "database=" + Database + ";";
            strConnectionString = strConnectionString + "user id=" + Username + ";";
            strConnectionString = strConnectionString + "SSL Mode=" + SSLMode + ";";

            if (this.AuthMethod == PostgreSQLAuthMethod.UsernamePassword)
            {
                if (this.SQLSavePassword == true)
                {
                    strConnectionString = strConnectionString + "password=" + QuoteValue(Password) + ";";
                }
                else
                {
                    strConnectionString = strConnectionString + "password=" + QuoteValue(strPasswordIfNotSavedInDocument) + ";";
                }
            }
            else if(this.AuthMethod == PostgreSQLAuthMethod.MicrosoftEntra)
            {
                if (String.IsNullOrEmpty(Password) == true)
                {
                    // Task.Run starts GetToken on the thread pool, so blocking on GetResult here
                    // does not wait on the caller's synchronization context. The token is kept in
                    // Password for later calls.
                    Password = Task<string>.Run(() => GetToken()).GetAwaiter().GetResult();
                    strConnectionString = strConnectionString + "password=" + Password + ";";
                } else
                {
                    var handler = new JwtSecurityTokenHandler();
                    // A Password that is not a readable JWT, such as a leftover plain password,
                    // gives null here and is replaced with a new token, just as an expired one is.
                    // ValidTo is compared in UTC.
                    var token = handler.CanReadToken(Password) ? handler.ReadJwtToken(Password) : null;
                    if (token == null || token.ValidTo <= DateTime.UtcNow)
                    {
                        Password = Task.Run(() => GetToken()).GetAwaiter().GetResult();
                    }
                    strConnectionString = strConnectionString + "password=" + Password + ";";
                }
            }
                        
            // Only a true value adds the key, written as "TrustServerCertificate=True"; false
            // leaves the key out.
            if (TrustServerCertificate == true)
            {
                strConnectionString = strConnectionString + "TrustServerCertificate=" + TrustServerCertificate.ToString() + ";";
            }

            strConnectionString = strConnectionString + "COMMAND TIMEOUT=" + this.IExecutionTimeout.ToString() + ";";
            strConnectionString = strConnectionString + "CONNECTION TIMEOUT=" + this.IConnectionTimeout.ToString() + ";";

            // The last key has no trailing semicolon, so anything appended after it must add its
            // own separator.
            strConnectionString = strConnectionString + "pooling=false";

            return strConnectionString;
        }

        /// <summary>
        /// Leaves a value bare when it has no semicolon or quote character and no leading or
        /// trailing whitespace. Otherwise it wraps the value in double quotes and doubles any inner
        /// double quotes. For example, ab;c becomes "ab;c", a"b becomes "a""b", and null becomes an
        /// empty value.
        /// </summary>
        private static string QuoteValue(string strValue)
        {
            strValue = strValue ?? "";
            if (strValue.IndexOfAny(new[] { ';', '"', '\'' }) < 0 && strValue.Trim() == strValue)
                return strValue;
            return "\"" + strValue.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// InteractiveBrowserCredential opens a browser sign-in and requests a token for the scope
        /// shown. A failed sign-in throws, and the exception passes out through
        /// GetConnectionString.
        /// </summary>
        private async Task<string> GetToken()
        {
            var credential = new InteractiveBrowserCredential();
            var tokenRequestContext = new TokenRequestContext(new[] { "https://ossrdbms-aad.database.windows.net/.default" });
            var result = await credential.GetTokenAsync(tokenRequestContext);
            return result.Token;
        }
    }
}
