/*
 * Serializable record of a document user, pairing a Windows login name with a UPN string.
 */
using System;
using System.Security.Principal;

namespace BrivaRel
{
    [Serializable]
    public class SSDocUser
    {
        public SSDocUser()
        {
            // Defaults to the account name of the Windows identity the process is currently
            // running under.
            WindowsLogin = WindowsIdentity.GetCurrent().Name;
            UPN = "";
        }

        private string winlogin_ = "";
        public string WindowsLogin
        {
            get { return winlogin_; }
            set { winlogin_ = value; }
        }
        public string UPN;
    }
}
