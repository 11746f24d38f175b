using BrivaRel.GarvaNor;
using System;
using System.Windows.Forms;

namespace BrivaRel
{
  public partial class dlgEditExport
  {
    private void comboDatabases_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        if (this.comboDatabases.SelectedIndex == 0)
          return;

        if (this.txtRefersTo.Text.Length == 0)
        {
          AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("dlgEditExport_RefersToTextBoxIsNull", this._objParentSSWB));
        }
        else
        {
          this._strSelectedDatabase = this.comboDatabases.SelectedItem.ToString();
          this.comboTables.Enabled = (this.comboDatabases.SelectedIndex != 0);
          this._bwGetTables.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.bwGetTables_DoWork);
          this._bwGetTables.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetTables_RunWorkerCompleted);
          this._bwGetTables.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetTables_DoWork);
          this._bwGetTables.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetTables_RunWorkerCompleted);
          if (!this._bwGetTables.IsBusy)
            this._bwGetTables.RunWorkerAsync();
        }
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredLoadingTableSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }

    private void comboTables_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        if (this.comboTables.SelectedIndex == 0)
          return;

        this._tiSelectedTable = _lstTablesInSelectedDB.Find((TableInfo x) => x.SchemaAndName == ((TableInfo)this.comboTables.SelectedItem).SchemaAndName);

        this._bwGetColumns.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.bwGetColumns_DoWork);
        this._bwGetColumns.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetColumns_RunWorkerCompleted);
        this._bwGetColumns.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetColumns_DoWork);
        this._bwGetColumns.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetColumns_RunWorkerCompleted);
        if (!this._bwGetColumns.IsBusy)
          this._bwGetColumns.RunWorkerAsync();
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredLoadingColumnPleaseSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }

    private void chkEnableConflictDetection_CheckedChanged(object sender, EventArgs e)
    {
      if (this.chkEnableConflictDetection.Checked)
      {
        this.comboLastSavedSpreadsheetCol.Enabled = true;
        this.lblConflictDetectSpreadsheetField.Enabled = true;
      }
      else
      {
        this.comboLastSavedSpreadsheetCol.Enabled = false;
        this.lblConflictDetectSpreadsheetField.Enabled = false;
      }
    }

    private void chkFirstRowIsHeaders_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        this.SelectedCellsChanged(this.chkFirstRowIsHeaders.Checked);

        this.RemapGrivView();
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredPleaseSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }

    private void gvMappings_DataError(object sender , DataGridViewDataErrorEventArgs e)
    {
      AddinUtilities.HandleError(SSTranslationHelper.GetString("DataError") + e.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
    }

    private void gvMappings_CellClick(object sender , DataGridViewCellEventArgs e)
    {
      {
        if (e.RowIndex < 0 || e.ColumnIndex != gvMappings.Columns["IntegrityCheck"].Index)
          return;

        if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.UpgradeExportDataIntegrityChecks))
        {
          LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.UpgradeExportDataIntegrityChecks);
        }
        else
        {
          string strDBColumnName = this.gvMappings["DatabaseField", e.RowIndex].Value.ToString();

          SSForeignKey objIC = objModifiedSSExportSetting.lstIntegrityCheck.Find(x => x.ParentDatabaseColumnName == strDBColumnName);

          dlgEditDropDownList editDropDownList = new dlgEditDropDownList(_objParentSSWB);
          editDropDownList.objFK.ParentDatabaseColumnName = strDBColumnName;
          editDropDownList.objFK.Database = this._strSelectedDatabase;
          editDropDownList.ColumnIsNullable = (this._lstTableColumns.Find(col => col.DatabaseColumnName.Equals(this.gvMappings["DatabaseField", e.RowIndex].Value.ToString()))).IsNullable;

          if (objIC != null)
          {
            editDropDownList.objFK.FKTable = objIC.FKTable;
            editDropDownList.objFK.FKField = objIC.FKField;

            editDropDownList.objFK.TextField1 = objIC.TextField1;
            editDropDownList.objFK.Separator1 = objIC.Separator1;
            editDropDownList.objFK.TextField2 = objIC.TextField2;
            editDropDownList.objFK.Separator2 = objIC.Separator2;
            editDropDownList.objFK.TextField3 = objIC.TextField3;
            editDropDownList.objFK.FilterSQL = objIC.FilterSQL;
            editDropDownList.objFK.SortSQL = objIC.SortSQL;

            editDropDownList.objFK.AllowNullForNullableColumns = objIC.AllowNullForNullableColumns;
            editDropDownList.objFK.DisableCreationExcelDataValidationList = objIC.DisableCreationExcelDataValidationList;
          }

          editDropDownList.ShowDialog(this);

          if (editDropDownList.DialogResult != DialogResult.OK)
            return;

          if (editDropDownList.IsDeleted)
          {
            if (objIC != null)
            {
              try
              {
                _objParentSSWB.objWB.Names.Item(objIC.GetLookupImportName(), Type.Missing, Type.Missing).Delete();
              }
              catch (Exception)
              {
              }
              SSImportSetting lookupImportName = _objParentSSWB.objPersistedDocSettings.lstSSImportSettings.Find(x => x.ImportName == objIC.GetLookupImportName());
              if (lookupImportName != null)
                _objParentSSWB.objPersistedDocSettings.lstSSImportSettings.Remove(lookupImportName);
              SSForeignKey icToRemove = objModifiedSSExportSetting.lstIntegrityCheck.Find(x => x == objIC);
              if (icToRemove != null)
                objModifiedSSExportSetting.lstIntegrityCheck.Remove(icToRemove);
            }
            this.gvMappings.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = SSTranslationHelper.GetString("Add/Edit");
          }
          else
          {
            if (objIC == null)
            {
              objIC = new SSForeignKey();

              objModifiedSSExportSetting.lstIntegrityCheck.Add(objIC);
            }

            objIC.Database = editDropDownList.objFK.Database;
            objIC.ParentDatabaseColumnName = strDBColumnName;
            objIC.FKTable = editDropDownList.objFK.FKTable;
            objIC.FKField = editDropDownList.objFK.FKField;
            objIC.TextField1 = editDropDownList.objFK.TextField1;
            objIC.Separator1 = editDropDownList.objFK.Separator1;
            objIC.TextField2 = editDropDownList.objFK.TextField2;
            objIC.Separator2 = editDropDownList.objFK.Separator2;
            objIC.TextField3 = editDropDownList.objFK.TextField3;
            objIC.FilterSQL = editDropDownList.objFK.FilterSQL;
            objIC.SortSQL = editDropDownList.objFK.SortSQL;
            objIC.AllowNullForNullableColumns = editDropDownList.objFK.AllowNullForNullableColumns;
            objIC.DisableCreationExcelDataValidationList = editDropDownList.objFK.DisableCreationExcelDataValidationList;
            _objParentSSWB.objPersistedDocSettings.ShowWarningForNonUniqueDDLValues = true;

            this.gvMappings.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = SSTranslationHelper.GetString("EditDropDownList");
          }
        }
      }
    }

    private void dlgEditExport_FormClosed(object sender, FormClosedEventArgs e)
    {
      try
      {
        _objParentSSWB.IsRangeBeingSelected = false;

        if (_objParentSSWB.objDlgManageExports == null || _objParentSSWB.objDlgManageExports.IsDisposed)
          _objParentSSWB.objDlgManageExports = new dlgManageExports(_objParentSSWB);

      // Hide the current dlg, close and show the manage exports dlg
        this.Hide();
        this.CloseAndShowManageDialog();
        this.Dispose();
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredOnClosePleaseSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }

    private void picPremiumFeatureConflictDetection_Click(object sender, EventArgs e)
    {
      try
      {
        if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.CONFLICT_DETECTION_ALLOWED))
        {
          LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.CONFLICT_DETECTION_ALLOWED);
        }
        else
        {
          System.Diagnostics.Process.Start(SSTranslationHelper.GetString("ManagedSheetName_BrivaRelHelp") + AddinUtilities.GetSSAddInVersion());
        }

      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredPleaseSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }

    private void CloseAndShowManageDialog()
    {
      try
      {
        // Enable designer
        this._objParentSSWB.GetDesignerConfigurationControl().EnableDesigner();

        // Then show the manage exports dlg
        System.Windows.Forms.NativeWindow window = ExcelWorkbookUtilities.GetExcelWindow();
        this._objParentSSWB.objDlgManageExports.ShowDialog((System.Windows.Forms.IWin32Window)window);
        window.ReleaseHandle();

        this._objParentSSWB.GetDesignerConfigurationControl().UpdateConfigurationPanel(SSStaticSheetNamesExtensions.GetStaticSheetName(this._objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames, (Microsoft.Office.Interop.Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));

      // Redraw filter tasks in Add-in's Filter TaskPanes
        SelectImportDataFilter exportFilter = this._objParentSSWB.GetImportFilterControl(true);

        if (exportFilter != null)
          exportFilter.ShowTreeFiltersInUseByWorksheet(this._objParentSSWB);
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredPleaseSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }

    private void BringWindowToFront()
    {
      try
      {
        Activate();
      }
      catch (Exception ex)
      {
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        AddinUtilities.ShowWarningMsg(SSTranslationHelper.GetString("AnErrorOccuredPleaseSeeErrorLogOrContactSupport", this._objParentSSWB));
      }
    }
  }
}
