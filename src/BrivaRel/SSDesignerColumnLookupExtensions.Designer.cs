using System;
using System.Collections.Generic;
using System.IO;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;

namespace BrivaRel
{
    public static class SSDesignerColumnLookupExtensions
    {
        public static List<KeyValuePair> GetListWithFixedItems(this SSDesignerColumnLookup designerLookup)
        {
            List<KeyValuePair> list = new List<KeyValuePair>();

            using (StringReader reader = new StringReader(designerLookup.FixedListText))
            {
                string line = reader.ReadLine();
                while (line != null)
                {
                    KeyValuePair item;
                    if (line.Contains(@"|"))
                    {
                        item = new KeyValuePair(line.Split(new char[] { '|' })[0], line.Split(new char[] { '|' })[1]);
                    }
                    else
                    {
                        item = new KeyValuePair(line, line);
                    }

                    list.Add(item);
                    line = reader.ReadLine();
                }
            }

            return list;
        }

        public static string GetLookupAlias(this SSDesignerColumnLookup designerLookup)
        {
            return @"[" + designerLookup.DatabaseColumnName + @"]";
        }

        public static string GetLookupTextSQL(this SSDesignerColumnLookup designerLookup)
        {
            string lookupAlias = GetLookupAlias(designerLookup);

            return "Convert(NVARCHAR(1000)," + lookupAlias + "." + designerLookup.LookupTableTextField1 + ")" +
                ((designerLookup.LookupTableTextField2.Length == 0) ? "" : (" + ISNULL('" + (designerLookup.Separator1 ?? "").Replace("'", "''") + "' + ")) +
                ((designerLookup.LookupTableTextField2.Length != 0) ?
                    "Convert(NVARCHAR(1000)," + lookupAlias + "." + designerLookup.LookupTableTextField2 + "), '')" : "") +
                ((designerLookup.LookupTableTextField3.Length == 0) ? "" : (" + ISNULL('" + (designerLookup.Separator2 ?? "").Replace("'", "''") + "' + ")) +
                ((designerLookup.LookupTableTextField3.Length != 0) ?
                    "Convert(NVARCHAR(1000)," + lookupAlias + "." + designerLookup.LookupTableTextField3 + "), '')" : "");
        }
    }
}
