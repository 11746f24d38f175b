using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaRel
{
    /// <summary>
    /// Extension class for <see cref="List{SSUsedServers}"/>.
    /// </summary>
    public static class SSUsedServersExtensions
    {
        /// <summary>
        /// Checks if a password exists for the given server name, user name combination in the used server list.
        /// If it exists, the password is copied to the output parameter savedPassword.
        /// </summary>
        /// <param name="usedServers"></param>
        /// <param name="serverName"></param>
        /// <param name="userName"></param>
        /// <param name="savedPassword"></param>
        /// <returns></returns>
        public static bool DoesSavedPasswordExists(this List<SSUsedServers> usedServers, string serverName, string userName, ref string savedPassword)
        {
            
            // Matches the first entry whose server and user names are exactly equal. The per-user
            // credential target is the tag, the server name, the separator and the user name.
            var currentServer = usedServers.Find(x => x.SQLServerName == serverName && x.SQLUserName == userName);
            Credential objCred = CredentialManager.ReadCredential(Common.CredentialManagerTag + serverName + Common.CredentialManagerUserSeparator + userName);


            // SQL Server entries read the per-user credential, and only when saving was enabled
            // for that server.
            if (currentServer != null
                && currentServer.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer // Depreciated
                && currentServer.SavePasswordOnMachine
                && objCred != null)
            {
                string strPassword = objCred.Password;

                try
                {
                    // A decryption failure is logged and reported as no saved password, and
                    // savedPassword is left unchanged.
                    savedPassword = Common.DecryptStringAES(strPassword);
                }
                catch (Exception ex)
                {
                    AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return false;
                }


                return true;
            }
            else if (currentServer != null
                    && currentServer.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer
                    && currentServer.SavePasswordOnMachine)
            {
                // Without a per-user credential, SQL Server entries read the older target keyed by server name alone.
                Credential objCred_DepreciatedAuthentication = CredentialManager.ReadCredential(Common.CredentialManagerTag + serverName);

                if (objCred_DepreciatedAuthentication != null) // Depreciated Authentication code,convert to new login way
                {
                    // Only old entries with an empty user name are migrated. The still-encrypted
                    // password is copied to the per-user target before decryption, so the copy is
                    // written even if decryption then fails. The old entry is not removed.
                    if (string.IsNullOrEmpty(objCred_DepreciatedAuthentication.UserName))
                    {
                        string strPassword_DepreciatedAuthentication = objCred_DepreciatedAuthentication.Password;
                        CredentialManager.WriteCredential(Common.CredentialManagerTag + serverName + Common.CredentialManagerUserSeparator + userName, userName, strPassword_DepreciatedAuthentication);

                        try
                        {
                            savedPassword = Common.DecryptStringAES(strPassword_DepreciatedAuthentication);
                        }
                        catch (Exception ex)
                        {
                            AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                            return false;
                        }

                        return true;
                    }
                }


                return false;
            }

            return false;
        }

        /// <summary>
        /// Filters and returns the distinct used server names.
        /// </summary>
        /// <param name="usedServers"></param>
        /// <returns></returns>
        public static List<string> GetUsedDistinctServersNames(this List<SSUsedServers> usedServers)
        {
            // A server used with several user names is listed once. Distinct uses default string
            // equality, which is case-sensitive.
            return usedServers.Select(x => x.SQLServerName).Distinct().ToList();
        }

        /// <summary>
        /// Saves the password on the client machine if the user checked the option.
        /// </summary>
        /// <param name="usedServers"></param>
        /// <param name="serverName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public static void SavedPasswordOnLocalMachine(this List<SSUsedServers> usedServers, string serverName, string userName, string password)
        {
            // Writing to the same server and user target replaces any password already saved
            // there.
            string strEncryptedPassword = Common.EncryptStringAES(password);

            CredentialManager.WriteCredential(Common.CredentialManagerTag + serverName + Common.CredentialManagerUserSeparator + userName, userName, strEncryptedPassword);
        }

        /// <summary>
        /// Encryption is changed from 3DES to AES, need to decrypt and re-encrypt with AES for AD password servers.
        /// Does not work for SQL types. see DoesSavedPasswordExists for more.
        /// </summary>
        /// <param name="usedServers"></param>
        public static void UpdateEncryptionToAES(this List<SSUsedServers> usedServers)
        {
            // Converts only the server-only targets of SQL Server entries that have a saved
            // credential; per-user targets are not touched.
            foreach (SSUsedServers usedServer in usedServers)
            {
                Credential objCred = CredentialManager.ReadCredential(Common.CredentialManagerTag + usedServer.SQLServerName);

                if (usedServer != null)
                {
                    if (usedServer.AuthenticationType == SSDBConnection.AuthenticationTypes.SQLServer)
                    {
                        if (usedServer.SavePasswordOnMachine // we only update the password... only if the client has previously saved it

                                && objCred != null)
                        {
                            // A decryption exception is not caught here, so it ends the loop and
                            // later servers stay unconverted.
                            var decryptedString = Common.DecryptString3Des(objCred.Password);
                            var encryptedString = Common.EncryptStringAES(decryptedString);
                            // The user name is written empty, which DoesSavedPasswordExists
                            // requires before it migrates this entry to the per-user target.
                            CredentialManager.WriteCredential(Common.CredentialManagerTag + usedServer.SQLServerName, "", encryptedString);
                        }
                    }
                }
            } // end for loop
        }

    }
}
