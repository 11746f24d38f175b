/*
 * Adds an extension method that tells whether two GarvaNor.SSDBConnection objects differ in any of
 * their connection settings.
 */
namespace BrivaRel {
    public static class SSDBConnectionExtensions {
            /// <summary>
            /// Neither argument is null-checked, so a null source or target throws when its first
            /// property is read.
            /// </summary>
            public static bool IsDifferentThan(this GarvaNor.SSDBConnection sourceConnection, GarvaNor.SSDBConnection targetConnection) {
                // The twelve settings are compared left to right with short-circuit OR, so this
                // returns true at the first one that differs. For example, two connections that
                // match in everything but iExecutionTimeout give true, and false comes only when
                // all twelve match.
                return (sourceConnection.AuthenticationType != targetConnection.AuthenticationType
                            || sourceConnection.AuthenticationTypeIsAzureAD != targetConnection.AuthenticationTypeIsAzureAD
                            || sourceConnection.DefaultDatabase != targetConnection.DefaultDatabase
                            || sourceConnection.EncryptConnection != targetConnection.EncryptConnection
                            || sourceConnection.iConnectionTimeout != targetConnection.iConnectionTimeout
                            || sourceConnection.iExecutionTimeout != targetConnection.iExecutionTimeout
                            || sourceConnection.ServerEdition != targetConnection.ServerEdition
                            || sourceConnection.SQLPassword != targetConnection.SQLPassword
                            || sourceConnection.SQLSavePassword != targetConnection.SQLSavePassword
                            || sourceConnection.SQLServerName != targetConnection.SQLServerName
                            || sourceConnection.SQLUserName != targetConnection.SQLUserName
                            || sourceConnection.TrustServerCertificate != targetConnection.TrustServerCertificate);
            }
    }
}
