using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Drawing;
using System;

namespace BrivaRel
{
    /// <summary>
    /// Quick utility class for switching from and into the new Preview Mode (which also is default when table was not yet imported, or after an error during import).
    /// </summary>
    public class PreviewModeUtilities
    {


        /// <summary>
        /// Top left cell is the Preview Rule, Preview Filter or empty cell before the new headers. For example D3.
        /// </summary>
        public static void AddPreviewInfoShape(Range upperLeftCell, System.Guid createdBySSDesignerSettingID, int previewLimit)
        {
            Microsoft.Office.Interop.Excel.Shape upperLeftShape = upperLeftCell.Worksheet.Shapes.AddTextbox(
                MsoTextOrientation.msoTextOrientationHorizontal,
                upperLeftCell.Left + 5,
                ((dynamic)upperLeftCell.Cells[previewLimit + 1, System.Type.Missing]).Top,
                200,
                30);
            upperLeftShape.Name = createdBySSDesignerSettingID.ToString(); // first make this shape semi-identifyable
            upperLeftShape.TextFrame.AutoSize = true;
            upperLeftShape.TextEffect.FontSize = 16;
            upperLeftShape.Fill.ForeColor.RGB = ColorTranslator.ToOle(Color.FromArgb(
                160,
                160,
                160));

            if (upperLeftShape.Type == MsoShapeType.msoTextBox)
            {
                upperLeftShape.TextFrame.Characters(System.Type.Missing, System.Type.Missing).Text =
                    "(please import)";
            }
        }

    }
}
