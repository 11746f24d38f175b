/*
 * Switches a grid checkbox cell between editable with black text and read-only with dark gray
 * text, in flat style either way. Each method casts the cell to a checkbox cell first, so a cell
 * of another type or a null cell raises an exception that is logged through AddinUtilities and
 * followed by a warning message instead of reaching the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel.Utilities
{
    public class DataGridViewUtilities
    {
        public DataGridViewUtilities()
        {

        }

        /// <summary>
        /// ReadOnly ends up false, so the user can tick or clear the box.
        /// </summary>
        public static void EnableGridViewCheckBox(DataGridViewCell gridViewCellCheckbox)
        {
            // If the cast fails, it fails before the first assignment, so nothing on the cell
            // changes.
            try
            {
                ((DataGridViewCheckBoxCell)gridViewCellCheckbox).ReadOnly = !true;
                ((DataGridViewCheckBoxCell)gridViewCellCheckbox).FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                ((DataGridViewCheckBoxCell)gridViewCellCheckbox).Style.ForeColor = System.Drawing.Color.Black;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Column mapping clean failed.");
            }
        }

        /// <summary>
        /// ReadOnly ends up true, and dark gray text shows that the box is locked.
        /// </summary>
        public static void DisableGridViewCheckBox(DataGridViewCell gridViewCellCheckbox)
        {
            try
            {
                ((DataGridViewCheckBoxCell)gridViewCellCheckbox).ReadOnly = !false;
                ((DataGridViewCheckBoxCell)gridViewCellCheckbox).FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                ((DataGridViewCheckBoxCell)gridViewCellCheckbox).Style.ForeColor = System.Drawing.Color.DarkGray;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Column mapping clean failed.");
            }
        }
    }
}
