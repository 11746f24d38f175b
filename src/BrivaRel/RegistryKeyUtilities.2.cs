/*
 * Stores and reads a per-user string flag named "DontAllowDesigner" under the current user's
 * registry hive. The getter returns true only when the stored text is exactly "true".
 */
using Microsoft.Win32;

namespace BrivaRel
{
    public class RegistryKeyUtilities
    {
        #region constructor

        public RegistryKeyUtilities()
        {

        }

        #endregion

        #region public methods

        public static void SetPreventTrialUsersToOpenTheDesigner()
        {
            // CreateSubKey opens the key for writing and creates it when it is absent.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BrivaRel"))
            {
                if (key != null)
                {
                    key.SetValue("DontAllowDesigner", "true", RegistryValueKind.String);
                }
            }
        }

        public static bool GetPreventTrialUsersToOpenTheDesigner()
        {
            // OpenSubKey returns null when the key does not exist, and that case yields false.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BrivaRel"))
            {
                if (key != null)
                {
                    return key.GetValue("DontAllowDesigner", "false").ToString() == "true";
                }

                return false;
            }
        }

        #endregion
    }
}
