/*
 * Writes and reads a per-user registry flag under the current-user hive: the setter stores a DWORD
 * zero, and the getter reports whether that value reads as zero.
 */
using Microsoft.Win32;
using BrivaRel;

namespace BrivaRel
{
    public class RegistryKeyUtilities
    {
        public static void SetPreventTrialUsersToOpenTheDesigner()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(NonLocalizableStringsCommon.ConnectionDesignerSubkey, true))
            {
                if (key != null)
                {
                    key.SetValue(NonLocalizableStringsCommon.OpenInDesignerOff, "0", RegistryValueKind.DWord);
                }
            }
        }

        public static bool GetPreventTrialUsersToOpenTheDesigner()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(NonLocalizableStringsCommon.ConnectionDesignerSubkey))
            {
                if (key != null)
                {
                    // A missing value defaults to "0", so an existing key without it also returns
                    // true.
                    return key.GetValue(NonLocalizableStringsCommon.OpenInDesignerOff, "0").ToString() == "0";
                }

                // Without the key, the result is false.
                return false;
            }
        }
    }
}
