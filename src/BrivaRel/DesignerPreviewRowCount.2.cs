/*
 * Pairs a designer setting ID with a preview row count, defaulting to empty and 50.
 */
using System;


namespace BrivaRel
{
    public class DesignerPreviewRowCount
    {
        public Guid DesignerSettingID { get; set; }
        public int RowCount { get; set; }

        public DesignerPreviewRowCount()
        {
            DesignerSettingID = Guid.Empty;
            RowCount = 50;
        }
    }
}
