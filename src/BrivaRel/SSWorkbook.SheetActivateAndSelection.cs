/*
 * Keeps the stored settings in step with the workbook's sheets, and routes cell selections to the
 * import and export editors. On each sheet activation, it finds managed sheets whose worksheets no
 * longer exist. For each one it deletes the related named ranges and settings and rebuilds the
 * change-tracking lists. It then prunes data-driven column protections, refreshes the designer
 * panel in design mode, and updates the filter pane's tree filters. Selection changes report the
 * active cell while an import-into-cell target is being chosen, or notify the export editor while
 * a range is being chosen.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Data;  
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Xml.Linq;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
public partial class SSWorkbook : IDisposable
{
	/// <summary>
	/// Looks for deleted sheets on every activation by comparing the stored static sheet names
	/// against the workbook.
	/// </summary>
	private 	void Workbook_SheetActivate(object sh)
	{
		try
		{
			List<string> deletedWorksheetsStaticNames = SSStaticSheetNamesExtensions.GetDeletedWorksheetsStaticNames(objPersistedDocSettings.lstSSManagedSheetNames, objWB);
			foreach (var deletedWorksheetStaticSheetName in deletedWorksheetsStaticNames)
			{
				// log tracing output
				LogHandler.LogInfoLevelDebug("The static sheet name '" + deletedWorksheetStaticSheetName + "' indicates that its worksheet was deleted.", System.Reflection.MethodBase.GetCurrentMethod().Name);

				// delete any export column integrity ckecks associated with the deleted worksheet
				foreach (SSForeignKey objForeignTableReference in objPersistedDocSettings.lstSSExportSettings.FindAll(objExportSetting =>
				{
					// Export settings are matched to the deleted sheet by ManagedSheetName.
					// SelectMany then flattens their integrity checks so each lookup can be
					// cleaned up.
					return (objExportSetting.ManagedSheetName == deletedWorksheetStaticSheetName);
				}).SelectMany(es => es.lstIntegrityCheck))
				{
					// delete any lookup named ranges
					string LookupDatabaseImportName = objForeignTableReference.GetLookupImportName();
					// Each lookup's named range is deleted only if valid, followed by its
					// companion name with _SSColumnValue added (lookup X gives X_SSColumnValue).
					// Failed deletes are swallowed so the remaining cleanup still runs.
					if (ExcelWorkbookUtilities.IsNameValid(objWB, LookupDatabaseImportName))
					{
						try
						{
							objWB.Names.Item(LookupDatabaseImportName, Missing.Value, Missing.Value).Delete();
						}
						catch (System.Exception)
						{
						}
						string LookupValueParameterName = LookupDatabaseImportName + "_SSColumnValue";
						if (ExcelWorkbookUtilities.IsNameValid(objWB, LookupValueParameterName))
						{
							try
							{
								objWB.Names.Item(LookupValueParameterName, Missing.Value, Missing.Value).Delete();
							}
							catch (System.Exception)
							{
							}
						}
						// delete the import setting that the lookup uses
						SSImportSetting objSSImportSetting = objPersistedDocSettings.lstSSImportSettings.Find((objImportSetting) => { return (objImportSetting.GetDatabaseImportNameRangeName() == LookupDatabaseImportName); });
						// The import setting that fed the lookup is found by its database-import
						// range name and removed from the import list.
						if (objSSImportSetting != null)
						{
							bool bImportRemoved = objPersistedDocSettings.lstSSImportSettings.Remove(objSSImportSetting);
						}
					}

				}
				// Unlike the lookup names above, these deletes have no inner try. A failure here
				// jumps to the outer catch and skips the rest of the cleanup.
				foreach (string strDatebaseImportNameRange in objPersistedDocSettings.lstSSImportSettings.FindAll(objImportSetting => { return (objImportSetting.ManagedSheetName == deletedWorksheetStaticSheetName); }).Select(is2 => is2.GetDatabaseImportNameRangeName()))
				{
					// delete any 'DatabaseImport_' named ranges
					if (ExcelWorkbookUtilities.IsNameValid(objWB, strDatebaseImportNameRange))
					{
						objWB.Names.Item(strDatebaseImportNameRange, Missing.Value, Missing.Value).Delete();
					}
				}
				// delete the import, export and designer settings associated with the deleted worksheet
				int intCountDelImportSettings = objPersistedDocSettings.lstSSImportSettings.RemoveAll(objImportSetting =>
				{
					return (objImportSetting.ManagedSheetName == deletedWorksheetStaticSheetName);
				});
				int intCountDelExportSettings = objPersistedDocSettings.lstSSExportSettings.RemoveAll( objExportSetting =>
				{
					return (objExportSetting.ManagedSheetName == deletedWorksheetStaticSheetName);
				});
				// Only the first designer setting for the sheet is found and passed to
				// Designer.DeleteDesignerSetting.
				SSDesignerSetting objSSDesignerSetting = objPersistedDocSettings.lstSSDesignerSettings.Find(objDesignerSetting =>
				{
					return (objDesignerSetting.ManagedSheetName == deletedWorksheetStaticSheetName);
				});
				if (objSSDesignerSetting != null)
				{
					// delete the designer setting of the worksheet
					Designer.DeleteDesignerSetting(objSSDesignerSetting.SSDesignerSettingID);
				}
				// delete the managed sheet name
				SSStaticSheetNamesExtensions.DeleteStaticSheetName(objPersistedDocSettings.lstSSManagedSheetNames,
					deletedWorksheetStaticSheetName,
					objWB);
				// Both tracking lists are rebuilt from scratch after each deleted sheet, so they
				// reflect the reduced settings.
				lstExportChangeTracking.Clear();
				lstExportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetExportChanges(objWB, objPersistedDocSettings));

				lstImportChangeTracking.Clear();
				lstImportChangeTracking.AddRange(DBSyncChangeTrackingUtility.GetImportChanges(objWB, objPersistedDocSettings));
			}
			// Protections are pruned once, after all deleted sheets are handled. IDs are collected
			// first and removed afterwards, because removing items from a List while iterating it
			// with foreach throws.
			if (deletedWorksheetsStaticNames.Count > 0)
			{
				List<Guid> lstDDCPToDelete = new List<Guid>();
				// prune any Data Driven Column Protection whose references are no longer valid
				foreach (var objDataDrivenColumnProtection in objPersistedDocSettings.lstDataDrivenColumnProtections)
				{
					if (objDataDrivenColumnProtection.AreDataDrivenProtectionReferencesValid() == false)
					{
						objDataDrivenColumnProtection.DeleteDataDrivenProtectionNamedRanges();
						lstDDCPToDelete.Add(objDataDrivenColumnProtection.UniqueID);
					}
				}
				objPersistedDocSettings.lstDataDrivenColumnProtections.RemoveAll(objDataDrivenColumnProtection =>
				{
					return (lstDDCPToDelete.Contains(objDataDrivenColumnProtection.UniqueID));
				});
			}
			// If we are in author mode, make the Configuration Panel pane relevant to the sheet that was selected
			if (objDocumentUserMode == BrivaRel.GarvaNor.SSDocumentMode.DesignMode)
			{
				// A wait cursor covers the panel update, and the catch block resets it if the
				// update throws.
				Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
				ConfigurationPanel objConfigurationPanel = this.GetDesignerConfigurationControl();
				objConfigurationPanel.UpdateConfigurationPanel(objPersistedDocSettings.lstSSManagedSheetNames.GetStaticSheetName((Excel.Worksheet)Globals.SSAddIn.Application.ActiveSheet));
				Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;
			}

			// Passing false means a missing filter pane skips this call silently instead of
			// showing a warning.
			this.GetImportFilterControl(false)?.ShowTreeFiltersInUseByWorksheet(this);
		}
		catch (System.Exception error)
		{
			Globals.SSAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;
			AddinUtilities.HandleError(error.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
			AddinUtilities.ShowWarningMsg("The SQL Spreads Exports or Imports may not be valid on the selected worksheet.");
		}
	}

	private 	void Workbook_SheetDeactivate(object sh)
	{
	}

	/// <summary>
	/// The active cell is captured as rngParent so the export branch can scroll back to it. It is
	/// released both on success and in the catch block.
	/// </summary>
	private 	void Workbook_SheetSelectionChange(object Sh, Excel.Range Target)
	{
		Excel.Range rngParent = null;
		try
		{
			rngParent = objWB.Application.ActiveCell;
			// If an import into cell is being selected, pass the address of the active cell
			// to the registered handler and continue to other handling.
			if (this.IsImportIntoCellBeingSelected)
			{
				// The two selection modes exclude each other: each branch runs only when the other
				// flag is false, so if both flags are set, nothing is reported.
				if (this.IsRangeBeingSelected == false)
				{
					// The address is the sheet name, "!", then the absolute address, for example
					// Sheet1!$B$3.
					this.OnImportIntoCellAddressChanged?.Invoke(((dynamic)Target.Application.ActiveSheet).Name + "!" + Target.Application.ActiveCell.get_Address(External: false));
				}
			}
			// If an export range is being selected by the export form, notify
			// the export edit form.
			if (this.IsRangeBeingSelected)
			{
				if (this.IsImportIntoCellBeingSelected == false)
				{
					// unlock events and screen updating on the Excel application
					// and log the selection.
					Globals.SSAddIn.Application.EnableEvents = true;
					Globals.SSAddIn.Application.ScreenUpdating = true;
					string[] strLogMessage = new string[6];
					strLogMessage[0] = "Compute Intensive Start";
					strLogMessage[1] = rngParent.get_Address(External: false);
					strLogMessage[2] = ": ";
					strLogMessage[3] = Target.get_Address(External: false);
					strLogMessage[4] = ", (";
					strLogMessage[5] = Target.Areas.Count.ToString();
					LogHandler.LogInfoLevelDebug(string.Concat(strLogMessage), System.Reflection.MethodBase.GetCurrentMethod().Name);
					// if the full row or full column is selected, show a warning and select the first cell
					if (ExcelWorksheetUtilities.IsFullRowOrFullColumnSelected(Target))
					{
						AddinUtilities.ShowWarningMsg("Exports do not support selecting an *entire row* or an *entire column*. Only a cell or range of cells may be used for a SQL Export setup.");
						// Events are turned off while A1 is selected, so the reselection does not
						// fire this handler again. They are turned back on straight after.
						Globals.SSAddIn.Application.EnableEvents = false;
						Globals.SSAddIn.Application.ScreenUpdating = false;
						((dynamic)Sh).Cells[1, 1].Select();
						Globals.SSAddIn.Application.EnableEvents = true;
						Globals.SSAddIn.Application.ScreenUpdating = true;
					}
					else
					{
						// The export editor is told that the selection changed, and rngParent.Show
						// scrolls the window back to the cell that was active.
						objDlgEditExports.SelectedCellsChanged(false);
						LogHandler.LogInfoLevelDebug("From Address: '" + Target.get_Address(External: false) + "', To rngParent.Address: '" + rngParent.get_Address(External: false) + "'", System.Reflection.MethodBase.GetCurrentMethod().Name);
						rngParent.Show();
						Globals.SSAddIn.Application.EnableEvents = true;
						Globals.SSAddIn.Application.ScreenUpdating = true;
					}
				}
			}
			AddinUtilities.FinalReleaseComObject(rngParent);
		}
		catch (System.Exception error)
		{
			// Events and screen updating are turned back on first, so an error does not leave
			// Excel with them disabled.
			Globals.SSAddIn.Application.EnableEvents = true;
			Globals.SSAddIn.Application.ScreenUpdating = true;
			if (rngParent != null)
			{
				AddinUtilities.FinalReleaseComObject(rngParent);
			}
			// A TimeoutException gets its own message, shown before logging. Every other error is
			// logged first and then shown.
			if (error is System.TimeoutException)
			{
				AddinUtilities.ShowWarningMsg("It took too long to detect the Git credentials, please check the Microsoft Add-in configuration details and try again.");
				AddinUtilities.HandleError(error.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
			else
			{
				AddinUtilities.HandleError(error.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Please try again. If the error is repeated, please record the steps you took so the issue can be reproduced and contact Example Software Support (support@example-software.example).");
			}
		}
	}
}
}
