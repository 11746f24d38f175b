/*
 * Builds a Snowflake connection string from the saved account, user, warehouse and role, plus
 * parameters chosen by AuthMethod. External browser adds only an authenticator. The key pair
 * methods add a JWT authenticator and a key file path. The password-based methods add a password
 * taken from the saved value, or from the caller when SQLSavePassword is false. Most values pass
 * through FormatConnectionParameter, which escapes single quotes and wraps values that contain
 * semicolons. Each formatted value must be non-null, since the formatter calls Contains on it.
 */
using System;
using System.Linq;



namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDBConnectionSF
    {
        /// <summary>
        /// AuthMethod is not set here, so a new instance starts with the enum default,
        /// ExternalBrowser, which is the first member. Passcode defaults to empty so the MFA branch
        /// can format it without a null.
        /// </summary>
        public SSDBConnectionSF()
        {
            this.Account = "";
            this.Username = "";
            this.Password = "";
            this.KeyFilePath = "";
            this.DefaultWarehouse = "";
            this.DefaultRole = "";
            this.Passcode = "";
            this.SQLSavePassword = false;
            this.IConnectionTimeout = 30;
            this.IExecutionTimeout = 60;
        }

        /// <summary>
        /// Copies all eleven settings. A null string copied from the source later makes
        /// GetConnectionString throw when that value is formatted.
        /// </summary>
        public SSDBConnectionSF(SSDBConnectionSF objDBConnectionToCopyFrom)
        {
            this.Account = objDBConnectionToCopyFrom.Account;
            this.Username = objDBConnectionToCopyFrom.Username;
            this.Password = objDBConnectionToCopyFrom.Password;
            this.SQLSavePassword = objDBConnectionToCopyFrom.SQLSavePassword;
            this.IConnectionTimeout = objDBConnectionToCopyFrom.IConnectionTimeout;
            this.IExecutionTimeout = objDBConnectionToCopyFrom.IExecutionTimeout;
            this.DefaultWarehouse = objDBConnectionToCopyFrom.DefaultWarehouse;
            this.DefaultRole = objDBConnectionToCopyFrom.DefaultRole;
            this.KeyFilePath = objDBConnectionToCopyFrom.KeyFilePath;
            this.AuthMethod = objDBConnectionToCopyFrom.AuthMethod;
            this.Passcode = objDBConnectionToCopyFrom.Passcode;
        }

        public string Account { get; set; }
        public string Username { get; set; }
        public string KeyFilePath { get; set; }
        public int IConnectionTimeout { get; set; }
        public int IExecutionTimeout { get; set; }
        public string DefaultWarehouse { get; set; }
        public string DefaultRole { get; set; }
        public string Password { get; set; }
        public bool SQLSavePassword { get; set; }
        public SnowflakeAuthMethod AuthMethod { get; set; }
        public string Passcode { get; set; }

        /// <summary>
        /// strPasswordIfNotSavedInDocument is read only by KeyPairEncrypted, UsernamePassword and
        /// the final branch, and only when SQLSavePassword is false. ExternalBrowser and KeyPair
        /// ignore it.
        /// </summary>
        public string GetConnectionString(string strPasswordIfNotSavedInDocument)
        {
            string strConnectionString = "";

            strConnectionString = strConnectionString + "account="+ FormatConnectionParameter(Account) + ";";
            strConnectionString = strConnectionString + "user=" + FormatConnectionParameter(Username) + ";";
            strConnectionString = strConnectionString + "warehouse=" + FormatConnectionParameter(DefaultWarehouse) + ";";
            strConnectionString = strConnectionString + "role=" + FormatConnectionParameter(DefaultRole) + ";" ;

            if (this.AuthMethod == SnowflakeAuthMethod.ExternalBrowser)
            {
                strConnectionString = strConnectionString + "authenticator=EXTERNALBROWSER;";
            }
            else if (this.AuthMethod == SnowflakeAuthMethod.KeyPair)
            {
                // Unlike KeyPairEncrypted, this branch adds no PRIVATE_KEY_FILE_PWD, whatever
                // SQLSavePassword holds.
                strConnectionString = strConnectionString + "authenticator=SNOWFLAKE_JWT;";
                strConnectionString = strConnectionString + "private_key_file=" + KeyFilePath + ";";
            }
            else if (this.AuthMethod == SnowflakeAuthMethod.KeyPairEncrypted)
            {
                strConnectionString = strConnectionString + "authenticator=SNOWFLAKE_JWT;";
                strConnectionString = strConnectionString + "private_key_file=" + KeyFilePath + ";";
                // The key file password follows the same saved-or-supplied choice as the password
                // branches below.
                if (this.SQLSavePassword == true)
                {
                    strConnectionString = strConnectionString + "PRIVATE_KEY_FILE_PWD=" + FormatConnectionParameter(Password) + ";";
                }
                else
                {
                    strConnectionString = strConnectionString + "PRIVATE_KEY_FILE_PWD=" + FormatConnectionParameter(strPasswordIfNotSavedInDocument) + ";";
                }
            }
            else if (this.AuthMethod == SnowflakeAuthMethod.UsernamePassword)
            {
                // Besides the password, this branch sets the authenticator to
                // username_password_mfa and sends Passcode, which defaults to empty. For example,
                // saved password p;w and passcode 123456 add "password='p;w';AUTHENTICATOR =
                // username_password_mfa;passcode=123456;".
                if (this.SQLSavePassword == true)
                {
                    strConnectionString = strConnectionString + "password=" + FormatConnectionParameter(Password) + ";AUTHENTICATOR = username_password_mfa;passcode=" + FormatConnectionParameter(Passcode) + ";";
                }
                else
                {
                    strConnectionString = strConnectionString + "password=" + FormatConnectionParameter(strPasswordIfNotSavedInDocument) + ";AUTHENTICATOR = username_password_mfa;passcode=" + FormatConnectionParameter(Passcode) + ";";
                }                    
            }
            else
            {
                // Reached for Authenticator, the only named member not matched above, and for any
                // value outside the named members. Only a password is added, with no authenticator
                // key.
                if(this.SQLSavePassword == true)
                {
                    strConnectionString = strConnectionString + "password=" + FormatConnectionParameter(Password) + ";";
                } else
                {
                    strConnectionString = strConnectionString + "password=" + FormatConnectionParameter(strPasswordIfNotSavedInDocument) + ";";
                }
            }

            strConnectionString = strConnectionString + "CONNECT_TIMEOUT=" + this.IConnectionTimeout.ToString() + ";";

            // The last key has no trailing semicolon.
            strConnectionString = strConnectionString + "isolation level=NOLOCK";

            return strConnectionString;
        }

        /// <summary>
        /// Escapes first and wraps second. Each single quote becomes a backslash and a quote, and
        /// only a value containing a semicolon is then wrapped in single quotes. For example, it's
        /// becomes it\'s, a;b becomes 'a;b', and a;b'c becomes 'a;b\'c'. A value with neither
        /// character comes back unchanged, and a null value throws at the first Contains.
        /// </summary>
        private string FormatConnectionParameter(string param)
        {
            if (param.Contains("'"))
            {
                param = param.Replace("'", @"\'");
            }
            if(param.Contains(";"))
            {
                param = "'" + param + "'";
            }
            return param;
        }
    }
}
