/*
 * A serializable pair of strings: the parameterless constructor starts Key and Value as "", and
 * the other stores its two arguments as given, null included.
 */
using System;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class KeyValuePair
    {
        public KeyValuePair()
        {
            Key = "";
            Value = "";
        }

        public KeyValuePair(string strKey, string strValue)
        {
            Key = strKey;
            Value = strValue;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
