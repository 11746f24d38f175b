namespace BrivaRel
{
    partial class BrivaRelRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public BrivaRelRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabBrivaRel = this.Factory.CreateRibbonTab();
            this.grpData = this.Factory.CreateRibbonGroup();
            this.tglDesignMode = this.Factory.CreateRibbonToggleButton();
            this.tglImportFilter = this.Factory.CreateRibbonToggleButton();
            this.btnRefresh = this.Factory.CreateRibbonButton();
            this.btnSaveToDatabase = this.Factory.CreateRibbonButton();
            this.grpDesign = this.Factory.CreateRibbonGroup();
            this.btnDatabaseConnection = this.Factory.CreateRibbonButton();
            this.btnManageImports = this.Factory.CreateRibbonButton();
            this.btnEditImportFilter = this.Factory.CreateRibbonButton();
            this.btnManageExports = this.Factory.CreateRibbonButton();
            this.btnDocSettings = this.Factory.CreateRibbonButton();
            this.btnDataProcessingScripts = this.Factory.CreateRibbonButton();
            this.btnDataDrivenFormatting = this.Factory.CreateRibbonButton();
            this.grpTables = this.Factory.CreateRibbonGroup();
            this.btnEditExistingTable = this.Factory.CreateRibbonButton();
            this.btnCreateDatabase = this.Factory.CreateRibbonButton();
            this.btnCreateTableFromRange = this.Factory.CreateRibbonButton();
            this.btnCopyTable = this.Factory.CreateRibbonButton();
            this.grpHelp = this.Factory.CreateRibbonGroup();
            this.btnCheckForUpdates = this.Factory.CreateRibbonButton();
            this.btnTrialInfo = this.Factory.CreateRibbonButton();
            this.HelpMenu = this.Factory.CreateRibbonMenu();
            this.btnAbout = this.Factory.CreateRibbonButton();
            this.btnIntro = this.Factory.CreateRibbonButton();
            this.btnSystemInfo = this.Factory.CreateRibbonButton();
            this.btnEnterLicenseKey = this.Factory.CreateRibbonButton();
            this.tabBrivaRel.SuspendLayout();
            this.grpData.SuspendLayout();
            this.grpDesign.SuspendLayout();
            this.grpTables.SuspendLayout();
            this.grpHelp.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabBrivaRel
            // 
            this.tabBrivaRel.Groups.Add(this.grpData);
            this.tabBrivaRel.Groups.Add(this.grpDesign);
            this.tabBrivaRel.Groups.Add(this.grpTables);
            this.tabBrivaRel.Groups.Add(this.grpHelp);
            this.tabBrivaRel.Label = "BrivaRel";
            this.tabBrivaRel.Name = "tabBrivaRel";
            // 
            // grpData
            // 
            this.grpData.Items.Add(this.tglDesignMode);
            this.grpData.Items.Add(this.tglImportFilter);
            this.grpData.Items.Add(this.btnRefresh);
            this.grpData.Items.Add(this.btnSaveToDatabase);
            this.grpData.Label = "Data";
            this.grpData.Name = "grpData";
            // 
            // tglDesignMode
            // 
            this.tglDesignMode.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tglDesignMode.Image = global::BrivaRel.Properties.Resources.Cog;
            this.tglDesignMode.Label = "Design Mode";
            this.tglDesignMode.Name = "tglDesignMode";
            this.tglDesignMode.ShowImage = true;
            this.tglDesignMode.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.tglDesignMode_Click);
            // 
            // tglImportFilter
            // 
            this.tglImportFilter.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tglImportFilter.Image = global::BrivaRel.Properties.Resources.Filter;
            this.tglImportFilter.Label = "Filter Pane";
            this.tglImportFilter.Name = "tglImportFilter";
            this.tglImportFilter.ShowImage = true;
            this.tglImportFilter.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.tglImportFilter_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnRefresh.Label = "Refresh";
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.ShowImage = true;
            this.btnRefresh.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnRefresh_Click);
            // 
            // btnSaveToDatabase
            // 
            this.btnSaveToDatabase.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSaveToDatabase.Label = "Save to Database";
            this.btnSaveToDatabase.Name = "btnSaveToDatabase";
            this.btnSaveToDatabase.ShowImage = true;
            this.btnSaveToDatabase.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSaveToDatabase_Click);
            // 
            // grpDesign
            // 
            this.grpDesign.Items.Add(this.btnDatabaseConnection);
            this.grpDesign.Items.Add(this.btnManageImports);
            this.grpDesign.Items.Add(this.btnEditImportFilter);
            this.grpDesign.Items.Add(this.btnManageExports);
            this.grpDesign.Items.Add(this.btnDocSettings);
            this.grpDesign.Items.Add(this.btnDataProcessingScripts);
            this.grpDesign.Items.Add(this.btnDataDrivenFormatting);
            this.grpDesign.Label = "Design";
            this.grpDesign.Name = "grpDesign";
            // 
            // btnDatabaseConnection
            // 
            this.btnDatabaseConnection.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDatabaseConnection.Label = "Database Connection";
            this.btnDatabaseConnection.Name = "btnDatabaseConnection";
            this.btnDatabaseConnection.ShowImage = true;
            this.btnDatabaseConnection.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnDatabaseConnection_Click);
            // 
            // btnManageImports
            // 
            this.btnManageImports.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnManageImports.Label = "Manage Imports";
            this.btnManageImports.Name = "btnManageImports";
            this.btnManageImports.ShowImage = true;
            this.btnManageImports.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnManageImports_Click);
            // 
            // btnEditImportFilter
            // 
            this.btnEditImportFilter.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnEditImportFilter.Label = "Import Filter";
            this.btnEditImportFilter.Name = "btnEditImportFilter";
            this.btnEditImportFilter.ShowImage = true;
            this.btnEditImportFilter.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnEditImportFilter_Click);
            // 
            // btnManageExports
            // 
            this.btnManageExports.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnManageExports.Label = "Manage Exports";
            this.btnManageExports.Name = "btnManageExports";
            this.btnManageExports.ShowImage = true;
            this.btnManageExports.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnManageExports_Click);
            // 
            // btnDocSettings
            // 
            this.btnDocSettings.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDocSettings.Image = global::BrivaRel.Properties.Resources.Cog_YellowPen;
            this.btnDocSettings.Label = "Document Settings";
            this.btnDocSettings.Name = "btnDocSettings";
            this.btnDocSettings.ShowImage = true;
            this.btnDocSettings.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnDocSettings_Click);
            // 
            // btnDataProcessingScripts
            // 
            this.btnDataProcessingScripts.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDataProcessingScripts.Label = "Data Processing Scripts";
            this.btnDataProcessingScripts.Name = "btnDataProcessingScripts";
            this.btnDataProcessingScripts.ShowImage = true;
            this.btnDataProcessingScripts.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnDataProcessingScripts_Click);
            // 
            // btnDataDrivenFormatting
            // 
            this.btnDataDrivenFormatting.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDataDrivenFormatting.Label = "Data-Driven Formatting";
            this.btnDataDrivenFormatting.Name = "btnDataDrivenFormatting";
            this.btnDataDrivenFormatting.ShowImage = true;
            this.btnDataDrivenFormatting.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnDataDrivenFormatting_Click);
            // 
            // grpTables
            // 
            this.grpTables.Items.Add(this.btnEditExistingTable);
            this.grpTables.Items.Add(this.btnCreateDatabase);
            this.grpTables.Items.Add(this.btnCreateTableFromRange);
            this.grpTables.Items.Add(this.btnCopyTable);
            this.grpTables.Label = "Tables";
            this.grpTables.Name = "grpTables";
            // 
            // btnEditExistingTable
            // 
            this.btnEditExistingTable.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnEditExistingTable.Label = "Edit Existing Table";
            this.btnEditExistingTable.Name = "btnEditExistingTable";
            this.btnEditExistingTable.ShowImage = true;
            this.btnEditExistingTable.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnEditExistingTable_Click);
            // 
            // btnCreateDatabase
            // 
            this.btnCreateDatabase.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCreateDatabase.Label = "Create Database";
            this.btnCreateDatabase.Name = "btnCreateDatabase";
            this.btnCreateDatabase.ShowImage = true;
            this.btnCreateDatabase.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCreateDatabase_Click);
            // 
            // btnCreateTableFromRange
            // 
            this.btnCreateTableFromRange.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCreateTableFromRange.Label = "Create Table from current range";
            this.btnCreateTableFromRange.Name = "btnCreateTableFromRange";
            this.btnCreateTableFromRange.ShowImage = true;
            this.btnCreateTableFromRange.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCreateTableFromRange_Click);
            // 
            // btnCopyTable
            // 
            this.btnCopyTable.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCopyTable.Label = "Copy Table";
            this.btnCopyTable.Name = "btnCopyTable";
            this.btnCopyTable.ShowImage = true;
            this.btnCopyTable.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCopyTable_Click);
            // 
            // grpHelp
            // 
            this.grpHelp.Items.Add(this.btnCheckForUpdates);
            this.grpHelp.Items.Add(this.btnTrialInfo);
            this.grpHelp.Items.Add(this.HelpMenu);
            this.grpHelp.Label = "Help";
            this.grpHelp.Name = "grpHelp";
            // 
            // btnCheckForUpdates
            // 
            this.btnCheckForUpdates.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCheckForUpdates.Image = global::BrivaRel.Properties.Resources.CheckForUpdate;
            this.btnCheckForUpdates.Label = "Check for Updates";
            this.btnCheckForUpdates.Name = "btnCheckForUpdates";
            this.btnCheckForUpdates.ShowImage = true;
            this.btnCheckForUpdates.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCheckForUpdates_Click);
            // 
            // btnTrialInfo
            // 
            this.btnTrialInfo.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnTrialInfo.Image = global::BrivaRel.Properties.Resources.TrialInfo32x32;
            this.btnTrialInfo.Label = "Trial Info";
            this.btnTrialInfo.Name = "btnTrialInfo";
            this.btnTrialInfo.ShowImage = true;
            this.btnTrialInfo.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnTrialInfo_Click);
            // 
            // HelpMenu
            // 
            this.HelpMenu.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.HelpMenu.Image = global::BrivaRel.Properties.Resources.Help;
            this.HelpMenu.Items.Add(this.btnAbout);
            this.HelpMenu.Items.Add(this.btnIntro);
            this.HelpMenu.Items.Add(this.btnSystemInfo);
            this.HelpMenu.Items.Add(this.btnEnterLicenseKey);
            this.HelpMenu.Label = "Help";
            this.HelpMenu.Name = "HelpMenu";
            this.HelpMenu.ShowImage = true;
            // 
            // btnAbout
            // 
            this.btnAbout.Label = "About";
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnAbout_Click);
            // 
            // btnIntro
            // 
            this.btnIntro.Label = "Show Intro";
            this.btnIntro.Name = "btnIntro";
            this.btnIntro.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnIntro_Click);
            // 
            // btnSystemInfo
            // 
            this.btnSystemInfo.Label = "System Info";
            this.btnSystemInfo.Name = "btnSystemInfo";
            this.btnSystemInfo.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSystemInfo_Click);
            // 
            // btnEnterLicenseKey
            // 
            this.btnEnterLicenseKey.Label = "Enter License Key";
            this.btnEnterLicenseKey.Name = "btnEnterLicenseKey";
            this.btnEnterLicenseKey.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnEnterLicenseKey_Click);
            // 
            // BrivaRelRibbon
            // 
            this.Name = "BrivaRelRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tabBrivaRel);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.BrivaRelRibbon_Load);
            this.tabBrivaRel.ResumeLayout(false);
            this.tabBrivaRel.PerformLayout();
            this.grpData.ResumeLayout(false);
            this.grpData.PerformLayout();
            this.grpDesign.ResumeLayout(false);
            this.grpDesign.PerformLayout();
            this.grpTables.ResumeLayout(false);
            this.grpTables.PerformLayout();
            this.grpHelp.ResumeLayout(false);
            this.grpHelp.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabBrivaRel;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpData;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton tglDesignMode;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton tglImportFilter;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRefresh;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSaveToDatabase;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpDesign;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnDatabaseConnection;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnManageImports;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnEditImportFilter;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnManageExports;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnDocSettings;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnDataProcessingScripts;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnDataDrivenFormatting;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpTables;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnEditExistingTable;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCreateDatabase;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCreateTableFromRange;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCopyTable;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpHelp;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCheckForUpdates;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnTrialInfo;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu HelpMenu;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAbout;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnIntro;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSystemInfo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnEnterLicenseKey;
    }
}
