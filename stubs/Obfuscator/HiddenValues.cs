// Stand-in for the obfuscator's hidden-value helpers that the project's code calls.
// The obfuscator keeps the real values in tables of its own, which are not part of the source;
// this stand-in has no table and decodes nothing: every value it is asked for reads as 0
// (numbers) or "" (text).
namespace A
{
    internal static class c32cf15de79819f109185b9d151747fe5
    {
        internal static int ca580859f3700fc6c91e01ba0dfbb0bca(int index)
        {
            return 0;
        }
    }

    internal static class IntegerConstants
    {
        internal static int Get(int index)
        {
            return 0;
        }
    }

    internal static class StringTable
    {
        internal static string Get(int index)
        {
            return "";
        }
    }
}

namespace BrivaRel
{
    internal static class EncryptedStrings
    {
        internal static string Get(int index)
        {
            return "";
        }
    }

    internal static class ObfuscatedConstants
    {
        internal static string protectWorkbookPW { get { return ""; } }
        internal static string keyboardEventsRestored { get { return ""; } }
        internal static string notAbleToEnableKeyboardEvents { get { return ""; } }
        internal static string notAbleToConnectDesignerSettingsEvents { get { return ""; } }
        internal static int displayAlertsFalse { get { return 0; } }
        internal static int crtFalse { get { return 0; } }
        internal static int crtTrue { get { return 0; } }
        internal static int rcsTrue { get { return 0; } }
        internal static int rcsNull { get { return 0; } }
        internal static int rcsBaseIdx { get { return 0; } }
    }
}
