using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// A database on the server and its tables and views.
    /// </summary>
    [Serializable]
    public class DatabaseInfo
    {
        public DatabaseInfo()
        {
            Name = "";
            Tables = new List<TableInfo>();
        }

        public string Name { get; set; }

        public List<TableInfo> Tables { get; set; }
    }
}
