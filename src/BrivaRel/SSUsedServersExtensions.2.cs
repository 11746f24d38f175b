/*
 * Keeps saved SQL Server passwords for entries in a list of used servers as encrypted credentials,
 * keyed by a tag plus the server name and optionally a separator plus the user name. A lookup
 * first tries the per-user key, then falls back to a server-only credential with no user name and
 * copies it to the per-user key when found. Saving encrypts with AES before writing. A migration
 * pass rewrites server-only credentials from 3DES to AES with an empty user name, which is the
 * form the fallback accepts.
 */
using System.Collections.Generic;
using System.Linq;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public static class SSUsedServersExtensions
    {
        //**********************************************************************************
        /// <summary>
        /// Returns true if the password exists for this connection
        /// </summary>
        public static bool DoesSavedPasswordExists(this List<SSUsedServers> usedServers, string serverName, string userName, ref string savedPassword)
        {
            //try the exact server and userName combination
            var usedSrv = usedServers.Find(x => x.SQLServerName == serverName && x.SQLUserName == userName);
            // The per-user credential is read even when no matching entry exists, but it is only
            // used when the entry uses SQL Server authentication and allows saving on the machine.
            var userCredentials = CredentialManager.ReadCredential(Common.CredentialManagerTag + serverName + Common.CredentialManagerUserSeparator + userName);
            if (usedSrv != null && (usedSrv.AuthenticationType == GarvaNor.SSUsedServers.SQLAuthenticationType.SQLServerAuthentication))
            {
                if (usedSrv.SavePasswordOnMachine)
                {
                    if (userCredentials != null)
                    {
                        var encPassword = userCredentials.Password;
                        // savedPassword is assigned only when the method returns true; on false
                        // the caller's value is left as passed.
                        savedPassword = Common.DecryptStringAES(encPassword);
                        return true;
                    }
                }
            }

            //Find only the server as a saved password 
            if (usedSrv != null && (usedSrv.AuthenticationType == GarvaNor.SSUsedServers.SQLAuthenticationType.SQLServerAuthentication) && usedSrv.SavePasswordOnMachine)
            {
                //Check if there's a general server password without user
                var serverPassword = CredentialManager.ReadCredential(Common.CredentialManagerTag + serverName);
                if (serverPassword != null)
                {
                    // Only a credential with no user name counts as a shared server password,
                    // matching what UpdateEncryptionToAES writes.
                    if (string.IsNullOrEmpty(serverPassword.UserName))
                    {
                        // The value is copied to the per-user key while still encrypted, so the
                        // next lookup for this user succeeds at the first check.
                        var encPassword = serverPassword.Password;

                        //Write the password for the user name 
                        CredentialManager.WriteCredential(Common.CredentialManagerTag + serverName + Common.CredentialManagerUserSeparator + userName, userName, encPassword);
                        savedPassword = Common.DecryptStringAES(encPassword);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Get a list of servers from the usedServers
        /// </summary>
        public static List<string> GetUsedDistinctServersNames(this List<SSUsedServers> usedServers)
        {
            // For example, entries for "srvA" with two users and one for "srvB" give ["srvA",
            // "srvB"], in first-seen order.
            return usedServers.Select(x => x.SQLServerName).Distinct().ToList();
        }

        //**********************************************************************************
        /// <summary>
        /// Stores a password for a user and a server using Windows credential store
        /// </summary>
        public static void SavedPasswordOnLocalMachine(this List<SSUsedServers> usedServers, string serverName, string userName, string password)
        {
            // The list itself is neither read nor changed; only the credential store is written.
            var encodedPassword = Common.EncryptStringAES(password);
            CredentialManager.WriteCredential(Common.CredentialManagerTag + serverName + Common.CredentialManagerUserSeparator + userName, userName, encodedPassword);
        }

        //**********************************************************************************
        public static void UpdateEncryptionToAES(this List<SSUsedServers> usedServers)
        {
            foreach (var usedSrv in usedServers)
            {
                var userCredentials = CredentialManager.ReadCredential(Common.CredentialManagerTag + usedSrv.SQLServerName);
                if (usedSrv != null && (usedSrv.AuthenticationType == GarvaNor.SSUsedServers.SQLAuthenticationType.SQLServerAuthentication))
                {
                    if (usedSrv.SavePasswordOnMachine)
                    {
                        if (userCredentials != null)
                        {
                            // Each qualifying server-only credential is decrypted as 3DES, then
                            // re-encrypted with AES and written back under the same key.
                            var pass = Common.DecryptString3Des(userCredentials.Password);
                            var passwordEncoded = Common.EncryptStringAES(pass);
                            CredentialManager.WriteCredential(Common.CredentialManagerTag + usedSrv.SQLServerName, "", passwordEncoded);
                        }
                    }
                }
            }
        }
    }
}
