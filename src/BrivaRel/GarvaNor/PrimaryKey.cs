using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class PrimaryKey
    {
        public PrimaryKey()
        {
            PrimaryKeyValue = new List<C>();
            PrimaryKeyHash = "";
            TemporaryRowIndex = 0;
        }

        /// <summary>
        /// Deep copy: each C goes through its own copy constructor.
        /// </summary>
        public PrimaryKey(PrimaryKey objToCopyFrom)
        {
            PrimaryKeyValue = new List<C>();
            foreach (C objValue in objToCopyFrom.PrimaryKeyValue)
            {
                PrimaryKeyValue.Add(new C(objValue));
            }
            PrimaryKeyHash = objToCopyFrom.PrimaryKeyHash;
            TemporaryRowIndex = objToCopyFrom.TemporaryRowIndex;
        }

        public List<C> PrimaryKeyValue { get; set; }

        public string PrimaryKeyHash { get; set; }

        public int TemporaryRowIndex { get; set; }

        /// <summary>
        /// Appends one key column's value to the hash, so keys made of the same values in the
        /// same order have the same hash.
        /// </summary>
        public string AddKeyToHash(string strKeyValue)
        {
            PrimaryKeyHash = PrimaryKeyHash + (strKeyValue ?? "").Length.ToString() + ":" + strKeyValue + ";";
            return PrimaryKeyHash;
        }
    }
}
