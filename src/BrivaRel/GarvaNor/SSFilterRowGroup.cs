using System;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// This class is used to group filter rows that come under a single heirarchy of an mlti-tier select query
    /// </summary>
    [Serializable]
    public class SSFilterRowGroup
    {
        public SSFilterRowGroup()
        {
            GroupNumber = 0;
            GroupText = "";
            GroupValue = "";
            GroupExpanded = false;
        }

        public int GroupNumber { get; set; }
        public string GroupText { get; set; }
        public string GroupValue { get; set; }
        public bool GroupExpanded { get; set; }
    }
}
