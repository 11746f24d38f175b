/*
 * Builds the panel's layout: a tab control filling the whole panel holds six tab pages in a fixed
 * order, and SetupTabPage puts one content control in each page while that page's layout is
 * suspended.
 */
namespace BrivaRel
{
    public partial class ConfigurationPanel : global::System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The designer panel: one tab page per tab content, in TAB_INDEX order
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tcDesignerPanel = new System.Windows.Forms.TabControl();
            this.tpDatabase = new System.Windows.Forms.TabPage();
            this.ucSelectDatabase = new BrivaRel.DatabaseTabContent();
            this.tpColumns = new System.Windows.Forms.TabPage();
            this.ucTableColumns = new BrivaRel.ColumnsTabContent();
            this.tpFilters = new System.Windows.Forms.TabPage();
            this.ucFiltersTab = new BrivaRel.FiltersTabContent();
            this.tpSort = new System.Windows.Forms.TabPage();
            this.ucSortTab = new BrivaRel.SortTabContent();
            this.tpPivot = new System.Windows.Forms.TabPage();
            this.ucPivotTab = new BrivaRel.PivotTabContent();
            this.tpSettings = new System.Windows.Forms.TabPage();
            this.ucSettingsTab = new BrivaRel.SettingsTabContent();
            this.tcDesignerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcDesignerPanel
            // 
            this.tcDesignerPanel.Controls.Add(this.tpDatabase);
            this.tcDesignerPanel.Controls.Add(this.tpColumns);
            this.tcDesignerPanel.Controls.Add(this.tpFilters);
            this.tcDesignerPanel.Controls.Add(this.tpSort);
            this.tcDesignerPanel.Controls.Add(this.tpPivot);
            this.tcDesignerPanel.Controls.Add(this.tpSettings);
            this.tcDesignerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcDesignerPanel.Name = "tcDesignerPanel";
            this.tcDesignerPanel.SelectedIndex = 0;
            this.tcDesignerPanel.SelectedIndexChanged += new System.EventHandler(this.tcDesignerPanel_SelectedIndexChanged);
            // 
            // tab pages
            // 
            SetupTabPage(this.tpDatabase, "tpDatabase", "Database", this.ucSelectDatabase, "ucSelectDatabase");
            SetupTabPage(this.tpColumns, "tpColumns", "Columns", this.ucTableColumns, "ucTableColumns");
            SetupTabPage(this.tpFilters, "tpFilters", "Filters", this.ucFiltersTab, "ucFiltersTab");
            SetupTabPage(this.tpSort, "tpSort", "Sort", this.ucSortTab, "ucSortTab");
            SetupTabPage(this.tpPivot, "tpPivot", "Pivot", this.ucPivotTab, "ucPivotTab");
            SetupTabPage(this.tpSettings, "tpSettings", "Settings", this.ucSettingsTab, "ucSettingsTab");
            // 
            // ConfigurationPanel
            // 
            this.Controls.Add(this.tcDesignerPanel);
            this.Name = "ConfigurationPanel";
            this.Size = new System.Drawing.Size(295, 700);
            this.Load += new System.EventHandler(this.ConfigurationPanel_Load);
            this.tcDesignerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private static void SetupTabPage(System.Windows.Forms.TabPage tp, string strName, string strText, System.Windows.Forms.Control ucContent, string strContentName)
        {
            tp.SuspendLayout();
            // Fill docking makes each content control take up its page's whole client area.
            ucContent.Dock = System.Windows.Forms.DockStyle.Fill;
            ucContent.Name = strContentName;
            tp.Controls.Add(ucContent);
            tp.Name = strName;
            tp.Text = strText;
            tp.UseVisualStyleBackColor = true;
            tp.ResumeLayout(false);
        }
    }
}
