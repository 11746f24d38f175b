/*
 * Drives a dialog that picks the database, table and values behind a drop-down lookup column,
 * loading SQL Server metadata on BackgroundWorker threads so the form stays responsive. Loading
 * runs as a chain: the foreign-key worker's completion starts the database worker, whose
 * completion fills the database combo and picks a default; a selection there starts the table
 * worker, and a table selection starts the column worker. The worker handlers defined below each
 * remove themselves when they fire, because callers attach them again before every RunWorkerAsync.
 * DoWork and RunWorkerCompleted pass errors through the shared _strErrorMsg field, and
 * objUpdatedLookupColumn carries the chosen database and table from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using BrivaRel.Database;

namespace BrivaRel {
	public partial class dlgColumnsTabDropDownList : Form {

		#region CONTROL EVENT HANDLERS

		/// <summary>
		/// Asks before reloading only when the fixed-list text box is active, since a reload
		/// replaces the values typed there; No is the default button, so pressing Enter cancels.
		/// After that it shows the progress bar and starts the unique-values worker, attaching its
		/// handlers just before the run.
		/// </summary>
		private void lnkbtnGetUniqueValuesInColumn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				if (this._isFixedListTextBoxActive) {
					if (MessageBox.Show("Please note: " + Environment.NewLine + Environment.NewLine + "Re-loading unique values from the database table:" + Environment.NewLine + "[" + _MappedToDatabase + "].[" + _MappedToSchema + "].[" + _MappedToTable + "].[" + _DatabaseColumnName + "]" + Environment.NewLine + Environment.NewLine + "will overwrite all values in the user-defined entries and cannot be undone." + Environment.NewLine + "Do you want to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No) {
						return;
					}
				}
				progressBar.Show();
				_bwGetUniqueColumnValues.DoWork += new DoWorkEventHandler(bwGetUniqueColumnValues_DoWork);
				_bwGetUniqueColumnValues.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGetUniqueColumnValues_RunWorkerCompleted);
				_bwGetUniqueColumnValues.RunWorkerAsync();
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Could not retreive foreign keys. Please check your settings.");
			}
		}
		/// <summary>
		/// Deleting leaves DialogResult at Cancel, the same as a plain cancel, so the caller tells
		/// the two apart through IsDeleted. The column name is copied into objUpdatedLookupColumn
		/// so the caller knows which lookup was removed. Cancel is the default button.
		/// </summary>
		private void lnkbtnDelete_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				if (MessageBox.Show("Are you sure you want to delete the lookup column?" + Environment.NewLine + Environment.NewLine + "All defined values with be lost if you click 'Ok'!", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.OK) {
					this.IsDeleted = true;
					objUpdatedLookupColumn.DatabaseColumnName = _DatabaseColumnName;
					DialogResult = System.Windows.Forms.DialogResult.Cancel;
					this.Hide();
				}
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Could not configure lookup column. Please check your input.");
			}
		}
		private void comboDatabase_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				// Binding a new DataSource selects the first item, index 0, and this check keeps
				// that automatic selection from starting a load; only a later item does.
				if (comboDatabases.SelectedIndex > 0) {
					progressBar.Show();
					// LookupInDatabase must be set before the worker starts, because
					// bwGetTables_DoWork reads it on the worker thread to choose which database to
					// list.
					objUpdatedLookupColumn.LookupInDatabase = comboDatabases.SelectedItem.ToString();
					// While a table load is running, a new choice is stored but no second load
					// starts; calling RunWorkerAsync on a busy worker would throw
					// InvalidOperationException.
					if (!_bwGetTables.IsBusy) {
						_bwGetTables.DoWork += new DoWorkEventHandler(bwGetTables_DoWork);
						_bwGetTables.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGetTables_RunWorkerCompleted);
						_bwGetTables.RunWorkerAsync();
					}
				}
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Could not get databases. Please check your Excel connection settings");
			}
		}
		private void comboTables_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				// Index 0 is skipped here for the same reason as in the database combo.
				if (comboTables.SelectedIndex > 0) {
					//get the column list
					objUpdatedLookupColumn.LookupTable = _lstTablesInSelectedDB.Find( x => x.SchemaAndName == ((TableInfo)comboTables.SelectedItem).SchemaAndName);
					progressBar.Show();
					_bwGetColumns.DoWork += new DoWorkEventHandler(bwGetColumns_DoWork);
					_bwGetColumns.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGetColumns_RunWorkerCompleted);
					_bwGetColumns.RunWorkerAsync();
				}
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Could not get tables. Please check your Excel connection settings");
			}
		}
		/// <summary>
		/// Disposes the form as soon as it closes, so it cannot be shown again afterwards.
		/// </summary>
		private void dlgSelectRange_FormClosed(object sender, FormClosedEventArgs e) {
			try {
				Dispose();
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("Could not dispose of this window.");
			}
		}

		#endregion CONTROL EVENT HANDLERS

		#region PRIVATE FUNCTIONS

		/// <summary>
		/// Checks a lookup table in three steps: a connection test on the UI thread, a row-count
		/// check moved to Task.Run so the dialog stays responsive, then the duplicate check on the
		/// fixed items. Each failing step shows a message box and returns. Being async void, it
		/// cannot be awaited and callers cannot catch its exceptions.
		/// </summary>
		private async void ValidateDDLLookupAsync(string strDatabase, string strSchema, string strTable, string strKeyColumn, List<string> lstTextColumns, string strSeparator, string strWHEREClause, string strORDERBYClause, SSDBConnection objDBConnection, string strPassword) {
			int intItemCnt = 0;
			bool blnCanContinue = false;
			string strTempErrorMsg = "";

			// The SqlCommand serves as the receiver of the CheckTableHasMinimumEntries extension
			// call; the connection and password are passed as arguments.
			SqlCommand cnn = new SqlCommand();
			// Stops when the test returns false or leaves any error text, so a true result that
			// comes with a message still stops here.
			if (DbExtensions.CanConnectToDatabase(objDBConnection, null, 0, ref strTempErrorMsg) == false || strTempErrorMsg.Length > 0) {
				MessageBox.Show("Unable to connect to database [" + objDBConnection.SQLServer + ":" + objDBConnection.SQLDatabase + "]. Error: " + Environment.NewLine + Environment.NewLine + strTempErrorMsg, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The lambda writes the captured locals blnCanContinue, intItemCnt and
			// strTempErrorMsg, which are read after the await resumes on the UI context.
			await Task.Run(() => { blnCanContinue = cnn.CheckTableHasMinimumEntries(strSchema, strTable, 1, out intItemCnt, ref strTempErrorMsg, objDBConnection, strPassword); } );
			// Error text is checked before the boolean, so a failing query reports its own message
			// instead of the generic not-validated warning.
			if (strTempErrorMsg.Length > 0) {
				MessageBox.Show("Database table failed to validate. Error: " + Environment.NewLine + Environment.NewLine + strTempErrorMsg, "Builder Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (blnCanContinue == false) {
				MessageBox.Show("Database table [" + strDatabase + "].[" + strSchema + "].[" + strTable + "] could not be validated", "Warning!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			// An empty table only warns; the box has just an OK button, so the cancel branch runs
			// only if it returns something other than OK.
			if (intItemCnt == 0) {
				if (MessageBox.Show("The table [" + strDatabase + "].[" + strSchema + "].[" + strTable + "] is empty." + Environment.NewLine + Environment.NewLine + "Data validation might not work if you previously manually added values to your sheet.", "WARNING!", MessageBoxButtons.OK, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.OK) {
					this.CancelButton.PerformClick();
					return;
				}
			}
			// The duplicate check reads objUpdatedLookupColumn, not the parameters passed in.
			if (ValidateDDLHasUniqueItemsFromList(objUpdatedLookupColumn) == false) {
				return;
			}
		}
		/// <summary>
		/// Returns false only when duplicates exist and the user answers No; with no duplicates, or
		/// with Yes, the default button, it returns true. Example: values A, B, A, C, C list A and
		/// C, one per line.
		/// </summary>
		private bool ValidateDDLHasUniqueItemsFromList(SSDesignerColumnLookup objDesignerLookup) {
			List<KeyValuePair> lstPairs = objDesignerLookup.GetListWithFixedItems();
			// Groups on exact string equality, which is case-sensitive, so "a" and "A" do not
			// count as duplicates.
			List<string> lstDups = lstPairs.Select(x => x.Value).ToList().GroupBy(n => n).Where(n => n.Count() > 1).Select(n => n.Key).ToList();
			if (lstDups.Count > 0) {
				if (MessageBox.Show("The following values are not unique and might cause data validation to behave unexpectedly:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, lstDups) + Environment.NewLine + Environment.NewLine + "Do you wish to continue?", "Builder Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.No) {
					return false;
				}
			}
			return true;
		}
		private void bwGetForeignKeys_DoWork(object sender, DoWorkEventArgs e) {
			try {
				// Removes itself first; the handler is attached before each run, and without this
				// a later run would call it once for every earlier attach.
				_bwGetForeignKeys.DoWork -= bwGetForeignKeys_DoWork;
				string strErrorMsg = "";
				// The error goes to a local and then to _strErrorMsg, which the completed handler
				// reads; because the local starts empty, a successful call also clears an earlier
				// error.
				e.Result = Metadata.GetForeignKeys(_MappedToDatabase, _MappedToSchema, _MappedToTable, ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument);
				_strErrorMsg = strErrorMsg;
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				// Storing ex.Message makes the completed handler show it and stop the chain
				// instead of casting a missing result.
				_strErrorMsg = ex.Message;
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve foreign keys. Possibly the server or database is not accesbile at the moment.");
				}
			}
		}
		/// <summary>
		/// Both branches do the same work, one marshaled through BeginInvoke when called off the UI
		/// thread, so a change must go into both. On success it keeps the foreign keys and only
		/// then starts the database load.
		/// </summary>
		private void bwGetForeignKeys_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			try {
				_bwGetForeignKeys.RunWorkerCompleted -= bwGetForeignKeys_RunWorkerCompleted;
				if (this.InvokeRequired) {
					this.BeginInvoke((MethodInvoker)delegate() {
						if (_strErrorMsg.Length > 0) {
							AddinUtilities.ShowInfoMsg(_strErrorMsg);
							progressBar.Hide();
							return;
						}
						// _lstForeignKeys must be set before the database worker starts, because
						// bwGetDatabases_RunWorkerCompleted searches it for a default.
						_lstForeignKeys = (List<SSForeignKey>)e.Result;
						_bwGetDatabases.DoWork += new DoWorkEventHandler(bwGetDatabases_DoWork);
						_bwGetDatabases.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGetDatabases_RunWorkerCompleted);
						_bwGetDatabases.RunWorkerAsync();
						progressBar.Hide();
						comboDatabases.Enabled = true;
					});
				} else {
					if (_strErrorMsg.Length > 0) {
						AddinUtilities.ShowInfoMsg(_strErrorMsg);
						progressBar.Hide();
						return;
					}
					_lstForeignKeys = (List<SSForeignKey>)e.Result;
					_bwGetDatabases.DoWork += new DoWorkEventHandler(bwGetDatabases_DoWork);
					_bwGetDatabases.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGetDatabases_RunWorkerCompleted);
					_bwGetDatabases.RunWorkerAsync();
					progressBar.Hide();
					comboDatabases.Enabled = true;
				}
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve foreign keys. Possibly the server or database is not accesbile at the moment.");
				}
			}
		}
		private void bwGetDatabases_DoWork(object sender, DoWorkEventArgs e) {
			try {
				_bwGetDatabases.DoWork -= bwGetDatabases_DoWork;
				string strErrorMsg = "";
				// The result is the list of database names, cast back to List<string> in the
				// completed handler.
				e.Result = Metadata.GetDatabases(ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument, true);
				_strErrorMsg = strErrorMsg;
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve database list. Possibly the server is not accesbile at the moment.");
				}
			}
		}
		/// <summary>
		/// Binds the names to comboDatabases and picks a default: the database the existing lookup
		/// already uses, else the database of the first foreign key with IsIntraServerLookup, else
		/// the database the column's own table is mapped to. Example: with no saved lookup and an
		/// intra-server key into Sales, Sales is selected. Setting Text to a listed name selects
		/// that item, which can start the table load through comboDatabase_SelectedIndexChanged.
		/// </summary>
		private void bwGetDatabases_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			try {
				_bwGetDatabases.RunWorkerCompleted -= bwGetDatabases_RunWorkerCompleted;
				if (this.InvokeRequired) {
					this.BeginInvoke((MethodInvoker)delegate() {
						if (_strErrorMsg.Length > 0) {
							AddinUtilities.ShowInfoMsg(_strErrorMsg);
							progressBar.Hide();
							return;
						}
						_lstDatabases = (List<string>)e.Result;
						comboDatabases.DataSource = _lstDatabases;
						comboDatabases.DisplayMember = "Databases";
						progressBar.Hide();
						comboDatabases.Enabled = true;
						if (_objExistingLookupColumn.LookupInDatabase.Length > 0) {
							comboDatabases.Text = _objExistingLookupColumn.LookupInDatabase;
						} else {
							SSForeignKey objForeignKey = _lstForeignKeys.Find(x => x.IsIntraServerLookup == true);
							if (objForeignKey != null) {
								comboDatabases.Text = objForeignKey.Database;
							} else {
								comboDatabases.Text = _MappedToDatabase;
							}
						}
					});
				} else {
					if (_strErrorMsg.Length > 0) {
						AddinUtilities.ShowInfoMsg(_strErrorMsg);
						progressBar.Hide();
						return;
					}
					_lstDatabases = (List<string>)e.Result;
					comboDatabases.DataSource = _lstDatabases;
					comboDatabases.DisplayMember = "Databases";
					progressBar.Hide();
					comboDatabases.Enabled = true;
					if (_objExistingLookupColumn.LookupInDatabase.Length > 0) {
						comboDatabases.Text = _objExistingLookupColumn.LookupInDatabase;
					} else {
						SSForeignKey objForeignKey = _lstForeignKeys.Find(x => x.IsIntraServerLookup == true);
						if (objForeignKey != null) {
							comboDatabases.Text = objForeignKey.Database;
						} else {
							comboDatabases.Text = _MappedToDatabase;
						}
					}
				}
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve database list. Possibly the server is not accesbile at the moment.");
				}
			}
		}
		/// <summary>
		/// Reads the database that comboDatabase_SelectedIndexChanged stored in
		/// objUpdatedLookupColumn before starting this run; the result is a List&lt;TableInfo&gt;.
		/// </summary>
		private void bwGetTables_DoWork(object sender, DoWorkEventArgs e) {
			try {
				_bwGetTables.DoWork -= bwGetTables_DoWork;
				string strErrorMsg = "";
				e.Result = Metadata.GetDatabaseTables(objUpdatedLookupColumn.LookupInDatabase, true, ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument);
				_strErrorMsg = strErrorMsg;
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve table list. Perhaps the server is not accessbile at the moment.");
				}
			}
		}
		/// <summary>
		/// Same two-branch pattern as above. Binds tables shown by SchemaAndName and selects the
		/// existing lookup's table when the combo can find it, else the FKTable of the first
		/// intra-server foreign key; with neither, the first bound item stays selected.
		/// </summary>
		private void bwGetTables_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			try {
				_bwGetTables.RunWorkerCompleted -= bwGetTables_RunWorkerCompleted;
				if (this.InvokeRequired) {
					this.BeginInvoke((MethodInvoker)delegate() {
						if (_strErrorMsg.Length > 0) {
							AddinUtilities.ShowInfoMsg(_strErrorMsg);
							progressBar.Hide();
							return;
						}
						_lstTablesInSelectedDB = (List<TableInfo>)e.Result;
						comboTables.DataSource = _lstTablesInSelectedDB;
						comboTables.DisplayMember = "SchemaAndName";
						progressBar.Hide();
						comboTables.Enabled = true;
						// FindString returns -1 when nothing matches, and then the foreign-key
						// default is used.
						if (_objExistingLookupColumn.LookupTable != null && comboTables.FindString(_objExistingLookupColumn.LookupTable.SchemaAndName) >= 0) {
							comboTables.Text = _objExistingLookupColumn.LookupTable.SchemaAndName;
						} else {
							SSForeignKey objForeignKey = _lstForeignKeys.Find(x => x.IsIntraServerLookup == true);
							if (objForeignKey != null) {
								comboTables.Text = objForeignKey.FKTable.SchemaAndName;
							}
						}
					});
				} else {
					if (_strErrorMsg.Length > 0) {
						AddinUtilities.ShowInfoMsg(_strErrorMsg);
						progressBar.Hide();
						return;
					}
					_lstTablesInSelectedDB = (List<TableInfo>)e.Result;
					comboTables.DataSource = _lstTablesInSelectedDB;
					comboTables.DisplayMember = "SchemaAndName";
					progressBar.Hide();
					comboTables.Enabled = true;
					// FindString matches by prefix and ignores case, so a listed name that only
					// begins with the saved SchemaAndName also passes this check.
					if (_objExistingLookupColumn.LookupTable != null && comboTables.FindString(_objExistingLookupColumn.LookupTable.SchemaAndName) >= 0) {
						comboTables.Text = _objExistingLookupColumn.LookupTable.SchemaAndName;
					} else {
						SSForeignKey objForeignKey = _lstForeignKeys.Find(x => x.IsIntraServerLookup == true);
						if (objForeignKey != null) {
							comboTables.Text = objForeignKey.FKTable.SchemaAndName;
						}
					}
				}
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve table list. Perhaps the server is not accessbile at the moment.");
				}
			}
		}
		/// <summary>
		/// Reads LookupInDatabase and LookupTable, both set before comboTables_SelectedIndexChanged
		/// starts this worker. A null LookupTable makes the call throw, and the catch below reports
		/// it. The column list is handed on through e.Result.
		/// </summary>
		private void bwGetColumns_DoWork(object sender, DoWorkEventArgs e) {
			try {
				_bwGetColumns.DoWork -= bwGetColumns_DoWork;
				string strErrorMsg = "";
				e.Result = Metadata.GetTableColumns(objUpdatedLookupColumn.LookupInDatabase, objUpdatedLookupColumn.LookupTable.Schema, objUpdatedLookupColumn.LookupTable.Name, ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument);
				_strErrorMsg = strErrorMsg;
			} catch (Exception ex) {
				AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
				if (ex is TimeoutException) {
					AddinUtilities.ShowWarningMsg("Connection is taking too long or offline. Please check your connection settings.");
				} else {
					AddinUtilities.ShowWarningMsg("Could not retrieve column names. Perhaps the server is not accessbile at the moment.");
				}
			}
		}
		#endregion PRIVATE FUNCTIONS
	}
}
