using System;

namespace BrivaRel
{
    partial class ConfigurationPanel
    {
        public void DisableDesigner()
        {
            try
            {
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.CONNECTION], (int)DESIGNER.CONNECTION == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.CONFIGURATION], (int)DESIGNER.CONFIGURATION == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.SCHEMA], (int)DESIGNER.SCHEMA == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.QUERY], (int)DESIGNER.QUERY == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.RESULT], (int)DESIGNER.RESULT == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.PREFERENCES], (int)DESIGNER.PREFERENCES == 0 ? false : true);
                tcDesignerPanel.Enabled = (int)DESIGNER.DESIGNER == 0 ? false : true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Overall Designer error. Cannot disable Designer.");
            }
        }
        public void EnableDesigner()
        {
            try
            {
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.CONNECTION], (int)DESIGNER.CONNECTION_ALWAYS == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.CONFIGURATION], (int)DESIGNER.CONFIGURATION_ALWAYS == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.SCHEMA], (int)DESIGNER.SCHEMA_ALWAYS == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.QUERY], (int)DESIGNER.QUERY_ALWAYS == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.RESULT], (int)DESIGNER.RESULT_ALWAYS == 0 ? false : true);
                EnableTab(tcDesignerPanel.TabPages[TAB_INDEX.PREFERENCES], (int)DESIGNER.PREFERENCES_ALWAYS == 0 ? false : true);
                tcDesignerPanel.Enabled = (int)DESIGNER.DESIGNER_ALWAYS == 0 ? false : true;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Overall Designer error. Cannot disable Designer.");
            }
        }
    }
}
