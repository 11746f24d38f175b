/*
 * Declares the choices used by connection settings: sign-in methods for SQL Server, Snowflake and
 * PostgreSQL, and the supported database server kinds.
 */
using System.Windows.Forms;

namespace BrivaRel.GarvaNor
{
    public enum MSSSQLAuthMethod { WindowsAuthentication, AzureADAuthentication, UsernamePassword};
    public enum SnowflakeAuthMethod { ExternalBrowser, KeyPair, KeyPairEncrypted, Authenticator, UsernamePassword };
    public enum PostgreSQLAuthMethod { MicrosoftEntra, UsernamePassword };
    public enum DatabaseServerSupported { SQLServer, PostgreSQL, Snowflake };
}
