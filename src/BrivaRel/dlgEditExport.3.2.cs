/*
 * Handles the export-settings dialog's user events. Picking a database starts a background worker
 * that loads its tables, and picking a table starts another that loads its columns. The checkboxes
 * update dependent controls and the mapping grid. Clicking a row's integrity-check cell opens a
 * drop-down-list editor; its result is added to, updated in or removed from the edited export
 * setting's integrity-check list, together with any matching workbook name and import setting.
 * Closing the dialog shows the manage-exports dialog modally over the Excel window and then
 * refreshes the configuration panel and import filters.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
	public partial class dlgEditExport : Form
	{
		private void comboDatabases_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Selecting the first entry does nothing; any other entry first requires an export
				// range to be entered.
				if (this.comboDatabases.SelectedIndex != 0)
				{
					if (this.txtRefersTo.Text.Length == 0)
					{
						AddinUtilities.ShowWarningMsg("Please first enter an Export range before specifying the database and table.");
					}
					else
					{
						this._strSelectedDatabase = this.comboDatabases.SelectedItem.ToString();
						this.comboTables.Enabled = true;
						// Each handler is detached before it is attached again, so it stays
						// subscribed exactly once however often the user changes the selection.
						// Without this, every change would add another subscription and the work
						// would run several times per start.
						this._bwGetTables.DoWork -= this.bwGetTables_DoWork;
						this._bwGetTables.RunWorkerCompleted -= this.bwGetTables_RunWorkerCompleted;
						this._bwGetTables.DoWork += this.bwGetTables_DoWork;
						this._bwGetTables.RunWorkerCompleted += this.bwGetTables_RunWorkerCompleted;
						// If the worker is still busy from an earlier selection, RunWorkerAsync
						// throws; the catch below logs that and shows a warning.
						this._bwGetTables.RunWorkerAsync();
					}
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An unexpected error happened.");
			}
		}

		private void comboTables_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (this.comboTables.SelectedIndex != 0)
				{
					// The selected table is matched against the loaded list by SchemaAndName. If
					// no entry matches, _tiSelectedTable becomes null before the column worker
					// starts.
					this._tiSelectedTable = this._lstTablesInSelectedDB.Find((TableInfo x) => x.SchemaAndName == ((TableInfo)this.comboTables.SelectedItem).SchemaAndName);
					this._bwGetColumns.DoWork -= this.bwGetColumns_DoWork;
					this._bwGetColumns.RunWorkerCompleted -= this.bwGetColumns_RunWorkerCompleted;
					this._bwGetColumns.DoWork += this.bwGetColumns_DoWork;
					this._bwGetColumns.RunWorkerCompleted += this.bwGetColumns_RunWorkerCompleted;
					this._bwGetColumns.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An unexpected error happened.");
			}
		}

		private void chkEnableConflictDetection_CheckedChanged(object sender, EventArgs e)
		{
			if (this.chkEnableConflictDetection.Checked)
			{
				this.comboLastSavedSpreadsheetCol.Enabled = true;
				this.lblConflictDetectSpreadsheetField.Enabled = true;
				return;
			}
			this.comboLastSavedSpreadsheetCol.Enabled = false;
			this.lblConflictDetectSpreadsheetField.Enabled = false;
		}

		private void chkFirstRowIsHeaders_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// The selection is processed again with the new header setting before the grid
				// mapping is rebuilt.
				this.SelectedCellsChanged(true);
				this.RemapGrivView();
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An unexpected error happened.");
			}
		}

		private void gvMappings_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// The error is only logged. Because a handler is attached, the grid does not show its
			// default error dialog.
			AddinUtilities.HandleError("DataGrid error: " + e.Exception, MethodBase.GetCurrentMethod().Name);
		}

		private void gvMappings_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header clicks (RowIndex -1) and clicks in any column other than colIntegrityCheck
			// are ignored.
			if (e.RowIndex < 0 || e.ColumnIndex != this.gvMappings.Columns["colIntegrityCheck"].Index)
			{
				return;
			}
			if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.DropDownLists))
			{
				LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.DropDownLists);
				return;
			}
			string strDBColumnName = this.gvMappings["DatabaseColumnName", e.RowIndex].Value.ToString();
			// Rules are keyed by the database column name of the clicked row. objIC is null when
			// that column has no rule yet.
			SSForeignKey objIC = this.objModifiedSSExportSetting.lstIntegrityCheck.Find((SSForeignKey x) => x.ParentDatabaseColumnName == strDBColumnName);
			using (dlgEditDropDownList objFormDropDownConfig = new dlgEditDropDownList(this._objParentSSWB))
			{
				objFormDropDownConfig.objFK.ParentDatabaseColumnName = strDBColumnName;
				objFormDropDownConfig.objFK.Database = this._strSelectedDatabase;
				objFormDropDownConfig.ColumnIsNullable = this._lstTableColumns.Find((DatabaseColumnInfo x) => x.ColumnName == strDBColumnName).IsNullable;
				// An existing rule is copied into the editor so it opens pre-filled. The editor
				// works on its own objFK, so cancelling leaves objIC untouched.
				if (objIC != null)
				{
					objFormDropDownConfig.objFK.FKTable = objIC.FKTable;
					objFormDropDownConfig.objFK.FKField = objIC.FKField;
					objFormDropDownConfig.objFK.TextField1 = objIC.TextField1;
					objFormDropDownConfig.objFK.Separator1 = objIC.Separator1;
					objFormDropDownConfig.objFK.TextField2 = objIC.TextField2;
					objFormDropDownConfig.objFK.Separator2 = objIC.Separator2;
					objFormDropDownConfig.objFK.TextField3 = objIC.TextField3;
					objFormDropDownConfig.objFK.FilterSQL = objIC.FilterSQL;
					objFormDropDownConfig.objFK.SortSQL = objIC.SortSQL;
					objFormDropDownConfig.objFK.AllowNullForNullableColumns = objIC.AllowNullForNullableColumns;
				}
				if (objFormDropDownConfig.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					// Deletion only counts when the editor closes with OK. Cancel changes nothing.
					if (objFormDropDownConfig.IsDeleted)
					{
						if (objIC != null)
						{
							try
							{
								// The lookup's workbook name is deleted first. Failures are
								// swallowed so that a missing name does not stop the import
								// setting and rule from being removed.
								this._objParentSSWB.objWB.Names.Item(objIC.GetLookupImportName(), Missing.Value, Missing.Value).Delete();
							}
							catch (Exception)
							{
							}
							// The import setting whose NameInWorkbook equals the rule's lookup
							// name is removed as well.
							SSImportSetting objImportSetting = this._objParentSSWB.objPersistedDocSettings.lstSSImportSettings.Find((SSImportSetting x) => x.NameInWorkbook == objIC.GetLookupImportName());
							if (objImportSetting != null)
							{
								this._objParentSSWB.objPersistedDocSettings.lstSSImportSettings.Remove(objImportSetting);
							}
							SSForeignKey oldItem = this.objModifiedSSExportSetting.lstIntegrityCheck.Find((SSForeignKey x) => x.ParentDatabaseColumnName == strDBColumnName);
							if (oldItem != null)
							{
								this.objModifiedSSExportSetting.lstIntegrityCheck.Remove(oldItem);
							}
						}
						// The cell shows "Not configured" even when no rule existed before the
						// delete.
						this.gvMappings.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = "Not configured";
					}
					else
					{
						// A new rule is appended only when none exists for this column. Otherwise
						// the existing one is edited in place, so this path never adds a second
						// rule for the same column.
						if (objIC == null)
						{
							objIC = new SSForeignKey();
							this.objModifiedSSExportSetting.lstIntegrityCheck.Add(objIC);
						}
						objIC.Database = objFormDropDownConfig.objFK.Database;
						objIC.ParentDatabaseColumnName = strDBColumnName;
						objIC.FKTable = objFormDropDownConfig.objFK.FKTable;
						objIC.FKField = objFormDropDownConfig.objFK.FKField;
						objIC.TextField1 = objFormDropDownConfig.objFK.TextField1;
						objIC.Separator1 = objFormDropDownConfig.objFK.Separator1;
						objIC.TextField2 = objFormDropDownConfig.objFK.TextField2;
						objIC.Separator2 = objFormDropDownConfig.objFK.Separator2;
						objIC.TextField3 = objFormDropDownConfig.objFK.TextField3;
						objIC.FilterSQL = objFormDropDownConfig.objFK.FilterSQL;
						objIC.SortSQL = objFormDropDownConfig.objFK.SortSQL;
						objIC.AllowNullForNullableColumns = objFormDropDownConfig.objFK.AllowNullForNullableColumns;
						// Saving any drop-down rule turns the non-unique-values warning flag on in
						// the workbook's persisted settings.
						this._objParentSSWB.objPersistedDocSettings.ShowWarningForNonUniqueDDLValues = true;
						this.gvMappings.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = "Configured";
					}
				}
			}
		}

		private void dlgEditExport_FormClosed(object sender, FormClosedEventArgs e)
		{
			try
			{
				this._objParentSSWB.IsRangeBeingSelected = false;
				// The manage dialog is recreated if it was never created or has been disposed, so
				// the ShowDialog call below always has a live form.
				if (this._objParentSSWB.objDlgManageExports == null || this._objParentSSWB.objDlgManageExports.IsDisposed)
				{
					this._objParentSSWB.objDlgManageExports = new dlgManageExports(this._objParentSSWB);
				}
				// The dialog is hidden before the manage dialog is shown modally. It is disposed
				// only after that modal call returns.
				this.Hide();
				this.CloseAndShowManageDialog();
				base.Dispose();
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Dialog windows did not close properly. Please close and reopen this workbook.");
			}
		}

		private void picPremiumFeatureConflictDetection_Click(object sender, EventArgs e)
		{
			try
			{
				if (!Globals.SSAddIn.CurrentLicensePlan.IsFeatureSupportedByCurrentPlan(FeatureNames.ConflictDetection))
				{
					LicenseUtilities.ShowUnsupportedFeatureDialog(FeatureNames.ConflictDetection);
				}
				else
				{
					// Opens the help page in the default browser and appends the add-in version to
					// the query string. This only happens when the current plan supports conflict
					// detection.
					Process.Start("https://www.BrivaRel.com/howto-conflict-detection/?utm_source=addin&utm_medium=picPremiumFeatureConflictDetection&utm_campaign=v" + AddinUtilities.GetSSAddInVersion());
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Could not navigate to help page located at https://www.BrivaRel.com/howto-conflict-detection/");
			}
		}

		private void CloseAndShowManageDialog()
		{
			try
			{
				// The designer is re-enabled before the manage dialog opens.
				this._objParentSSWB.GetDesignerConfigurationControl().EnableDesigner();
				NativeWindow objParentExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();
				// The manage dialog is owned by the Excel window and blocks here until the user
				// closes it.
				System.Windows.Forms.DialogResult dialogResult = this._objParentSSWB.objDlgManageExports.ShowDialog(objParentExcelWindow);
				// The borrowed Excel window handle is released as soon as the modal dialog
				// returns.
				objParentExcelWindow.ReleaseHandle();
				ConfigurationPanel configurationPanel = this._objParentSSWB.GetDesignerConfigurationControl();
				SSManagedSheetNames lstSSManagedSheetNames = this._objParentSSWB.objPersistedDocSettings.lstSSManagedSheetNames;
				Worksheet worksheet = Globals.SSAddIn.Application.ActiveSheet;
				// The configuration panel is refreshed for the active sheet's static sheet name.
				configurationPanel.UpdateConfigurationPanel(SSStaticSheetNamesExtensions.GetStaticSheetName(lstSSManagedSheetNames, worksheet));
				// The filter control may be null, in which case the filter tree is not refreshed.
				SelectImportDataFilter importFilterControl = this._objParentSSWB.GetImportFilterControl(true);
				if (importFilterControl != null)
				{
					importFilterControl.ShowTreeFiltersInUseByWorksheet(this._objParentSSWB);
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An unexpected error happened.");
			}
		}

		private void BringWindowToFront()
		{
			try
			{
				// Activate brings this dialog to the front and gives it focus. Any failure is
				// logged and reported.
				this.Activate();
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An unexpected error happened.");
			}
		}
	}
}
