using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Forms = System.Windows.Forms;

namespace BrivaRel
{
    partial class ConfigurationPanel
    {
        /// <summary>
        /// Disable Designer Panel Tabs
        /// </summary>
        public void DisableDesigner() {
            try {
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.DataManipulatioTab], true);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.SQLConnTab], false);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.DataSheetsTab], false);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.QueriesTab], false);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.SpExecTab], false);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.OptionsTab], false);
                this.tcDesignerPanel.Enabled = false;
            } catch (System.Exception ex) {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.LoadDesignerWarn);
            }
        }

        /// <summary>
        /// Enable Designer Panel Tabs
        /// </summary>
        public void EnableDesigner() {
            try {
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.DataManipulatioTab], false);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.SQLConnTab], true);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.DataSheetsTab], true);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.QueriesTab], true);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.SpExecTab], true);
                EnableTab(this.tcDesignerPanel.TabPages[Properties.Resources.OptionsTab], true);
                this.tcDesignerPanel.Enabled = true;
            } catch (System.Exception ex) {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg(Properties.Resources.LoadDesignerWarn);
            }
        }
    }
}
