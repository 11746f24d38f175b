/*
 * Switches a DataGridView checkbox cell between an editable look and a locked look. Enabling
 * clears ReadOnly and uses the standard style with black text; disabling sets ReadOnly and uses
 * the flat style with dark gray text.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BrivaRel.Utilities
{

    public class DataGridViewUtilities
    {
        
        public static void EnableGridViewCheckBox( DataGridViewCell gridViewCellCheckbox )
        {
            try
            {
                // The cast throws for any cell that is not a checkbox cell. In either method, any
                // exception is logged and a warning is shown instead of being rethrown.
                DataGridViewCheckBoxCell ultraGridCell= (DataGridViewCheckBoxCell) gridViewCellCheckbox;
                ultraGridCell.ReadOnly              = false ;
                ultraGridCell.FlatStyle             = FlatStyle.Standard ;
                ultraGridCell.Style.ForeColor       = System.Drawing.Color.Black;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occured while enabling checkbox.") ;
            }
        }

        public static void DisableGridViewCheckBox( DataGridViewCell gridViewCellCheckbox )
        {
            try
            {
                DataGridViewCheckBoxCell ultraGridCell= (DataGridViewCheckBoxCell) gridViewCellCheckbox;
                ultraGridCell.ReadOnly        = true ;
                ultraGridCell.FlatStyle       = FlatStyle.Flat ;
                ultraGridCell.Style.ForeColor = System.Drawing.Color.DarkGray;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Error occured while disabling checkbox.") ;
            }		
        }

    }//end of class

}//end of namespace
