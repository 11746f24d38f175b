/*
 * Pairs a designer setting ID with a preview row count, defaulting to an empty Guid and 100 rows.
 */
using System;

namespace BrivaRel
{
    public class DesignerPreviewRowCount
    {
        public DesignerPreviewRowCount()
        {
            DesignerSettingID = Guid.Empty;
            RowCount = 100;
        }
        public Guid DesignerSettingID { get; set; }
        public int RowCount { get; set; }
    }
}
