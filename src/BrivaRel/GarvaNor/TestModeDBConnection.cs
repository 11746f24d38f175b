/*
 * Carries optional settings for a test-mode database connection, and every one starts null so that
 * it counts as not given. Each nullable boolean or integer has a read-only Specified partner that
 * is true only once a value has been assigned.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class TestModeDBConnection
    {
        /// <summary>
        /// Nulling every member marks all settings as absent, so every Specified flag reads false
        /// until a caller sets the matching value.
        /// </summary>
        public TestModeDBConnection()
        {
            // strings
            OnlyApplyForSQLServerName = null;
            SQLServerName = null;
            AuthenticationType = null;
            SQLUserName = null;
            SQLPassword = null;
            // booleans
            ShowUserMessage = null;
            SQLSavePassword = null;
            EncryptConnection = null;
            // Integers
            iConnectionTimeout = null;
            iExecutionTimeout = null;
            EnableTestModeDBConnection = null;
        }

        public string OnlyApplyForSQLServerName { get; set; }

        public bool? ShowUserMessage { get; set; }
        /// <summary>
        /// XmlSerializer checks a bool member named after another member plus "Specified" before it
        /// writes that member, so a null value is left out.
        /// </summary>
        public bool ShowUserMessageSpecified { get { return ShowUserMessage.HasValue; } }

        /// <summary>
        /// The string settings have no Specified partner, and null on its own marks them as not
        /// given.
        /// </summary>
        public string SQLServerName { get; set; }
        public string AuthenticationType { get; set; }
        public string SQLUserName { get; set; }
        public string SQLPassword { get; set; }
        public bool? SQLSavePassword { get; set; }
        public bool SQLSavePasswordSpecified { get { return SQLSavePassword.HasValue; } }
        public bool? EncryptConnection { get; set; }
        public bool EncryptConnectionSpecified { get { return EncryptConnection.HasValue; } }

        /// <summary>
        /// Null rather than zero means no timeout was given; a value of 0 is a real setting and
        /// makes iConnectionTimeoutSpecified true.
        /// </summary>
        public int? iConnectionTimeout { get; set; }
        public bool iConnectionTimeoutSpecified { get { return iConnectionTimeout.HasValue; } }
        public int? iExecutionTimeout { get; set; }
        public bool iExecutionTimeoutSpecified { get { return iExecutionTimeout.HasValue; } }

        public bool? EnableTestModeDBConnection { get; set; }
        public bool EnableTestModeDBConnectionSpecified { get { return EnableTestModeDBConnection.HasValue; } }

    }
}
