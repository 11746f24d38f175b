/*
 * Plain holder pairing a name and an absolute column index with two string lists; the empty
 * constructor leaves both lists null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using BrivaRel.GarvaNor;





namespace BrivaRel.GarvaNor
{
    public class IC_DDL_Lookup
    {
        public IC_DDL_Lookup()
        {
            
        }

        public string Name { get; set; }
        public int AbsoluteColumnIndex { get; set; }

        public List<string> lstValues { get; set; }
        public List<string> lstTexts { get; set; }
    }
}
