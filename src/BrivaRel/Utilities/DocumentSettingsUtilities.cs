using System;
using System.Security;
using BrivaRel.GarvaNor;
using Office = Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;

namespace BrivaRel.Utilities
{
    /// <summary>
    /// Reads and writes a workbook's document settings (SSPersistedDocSettings). They are kept in
    /// the workbook's CustomXMLParts as one part: the settings' XML, compressed, inside a root
    /// element of the add-in's own namespace, so the part is found again by that namespace.
    /// </summary>
    public static class DocumentSettingsUtilities
    {
        private const string SSCustomXMLPartNamespace = "urn:BrivaRel:SSPersistedDocSettings";

        private const string SSCustomXMLPartRootElement = "SSPersistedDocSettings";

        /// <summary>
        /// Writes the settings into the workbook. Returns true when the stored part changed, false
        /// when the workbook already held the same settings (nothing is written then).
        /// </summary>
        public static bool WriteDocumentSettings(SSPersistedDocSettings objDocSettings, Excel.Workbook objWB)
        {
            string strPartXML = "<" + SSCustomXMLPartRootElement + " xmlns=\"" + SSCustomXMLPartNamespace + "\">"
                + SecurityElement.Escape(Compression.CompressString(Serializing.SerializeToString(objDocSettings)))
                + "</" + SSCustomXMLPartRootElement + ">";

            Office.CustomXMLParts objParts = objWB.CustomXMLParts.SelectByNamespace(SSCustomXMLPartNamespace);
            if (objParts.Count == 1 && ((Office.CustomXMLPart)objParts[1]).XML == strPartXML)
            {
                return false;
            }

            ClearAllSSCustomXMLPartsFromDocument(objWB);
            objWB.CustomXMLParts.Add(strPartXML);

            return true;
        }

        /// <summary>
        /// The settings stored in the workbook, or null when it holds none (not a BrivaRel document).
        /// </summary>
        public static SSPersistedDocSettings ReadDocumentSettings(Excel.Workbook objWB)
        {
            Office.CustomXMLParts objParts = objWB.CustomXMLParts.SelectByNamespace(SSCustomXMLPartNamespace);
            if (objParts.Count == 0)
            {
                return null;
            }

            string strPartXML = ((Office.CustomXMLPart)objParts[1]).XML;
            string strCompressed = System.Xml.Linq.XDocument.Parse(strPartXML).Root.Value;

            return Serializing.DeserializeFromString<SSPersistedDocSettings>(Compression.DecompressString(strCompressed));
        }

        public static void ClearAllSSCustomXMLPartsFromDocument(Excel.Workbook objWB)
        {
            foreach (Office.CustomXMLPart objPart in objWB.CustomXMLParts.SelectByNamespace(SSCustomXMLPartNamespace))
            {
                objPart.Delete();
            }
        }
    }
}
