/*
 * Serializable holder for one login string, which the constructor initializes to a non-null value.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDocUser
    {
        public SSDocUser()
        {
            WindowsLogin = "";
        }

        public string WindowsLogin { get; set; }
    }
}
