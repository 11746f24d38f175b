/*
 * Part of a Windows Forms dialog that loads a server's databases and tables into a tree and a
 * chosen table's columns into a grid. GetDatabasesAsync runs a stored procedure through the shared
 * _objDBConnection, copies the connection's listing into _lstDatabasesAndTablesOnServer, and only
 * then calls PopulateDatabaseTreeView, which reads that list. GetColumnsAsync adds one grid row
 * per column returned, stores each row's column info in its Tag, and calls
 * UpdateLengthColumnValue, which reads that Tag. CreateNewConnection swaps in a new connection and
 * clears the current table and grid before reloading.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using BrivaRel.GarvaNor;
using SysDataSql = Microsoft.Data.SqlClient;

namespace BrivaRel
{
    public partial class dlgEditExistingTableConfirmation : Form
    {
		/// <summary>
		/// Sets the Length cell's value and editability for the type given, using the row's Tag as
		/// the stored column. The stored length is kept only when the stored type is in the same
		/// family as the new type. For example, a row stored as int that is switched to varchar
		/// shows "Max" and becomes editable. A char column with a stored length of 0 shows an empty
		/// cell.
		/// </summary>
		private void UpdateLengthColumnValue(DatabaseColumnTypes columnDataType, int rowIndex)
		{
			switch (columnDataType)
			{
				case DatabaseColumnTypes.Nvarchar:
				case DatabaseColumnTypes.Varchar:
					gvTableColumns.Rows[rowIndex].Cells["Length"].ReadOnly = false;
					if (gvTableColumns.Rows[rowIndex].Tag != null)
					{
						var columnInfo = (DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag;
						if (columnInfo.ColumnType == DatabaseColumnTypes.Nvarchar
							|| columnInfo.ColumnType == DatabaseColumnTypes.Varchar)
						{
							gvTableColumns.Rows[rowIndex].Cells["Length"].Value = columnInfo.Length;
						}
						else
						{
							gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "Max";
						}
					}
					else
					{
						gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "Max";
					}
					break;
				case DatabaseColumnTypes.Nchar:
				case DatabaseColumnTypes.Char:
					gvTableColumns.Rows[rowIndex].Cells["Length"].ReadOnly = false;
					if (gvTableColumns.Rows[rowIndex].Tag != null)
					{
						var columnInfo = (DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag;
						if (columnInfo.ColumnType == DatabaseColumnTypes.Nchar
							|| columnInfo.ColumnType == DatabaseColumnTypes.Char)
						{
							gvTableColumns.Rows[rowIndex].Cells["Length"].Value = (columnInfo.Length > 0 ? columnInfo.Length.ToString() : "");
						}
						else
						{
							gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "1";
						}
					}
					else
					{
						gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "1";
					}
					break;
				// Decimal and numeric show precision and scale instead of a length, for example
				// "(18,2)" for precision 18 and scale 2, and the user cannot edit them.
				case DatabaseColumnTypes.Decimal:
				case DatabaseColumnTypes.Numeric:
					gvTableColumns.Rows[rowIndex].Cells["Length"].ReadOnly = true;
					if (gvTableColumns.Rows[rowIndex].Tag != null)
					{
						var columnInfo = (DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag;
						gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "("
							+ columnInfo.Precision.ToString()
							+ ","
							+ columnInfo.Scale.ToString()
							+ ")";
					}
					else
					{
						gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "";
					}
					break;
				default:
					gvTableColumns.Rows[rowIndex].Cells["Length"].ReadOnly = true;
					gvTableColumns.Rows[rowIndex].Cells["Length"].Value = "";
					break;
			}

		}


		/// <summary>
		/// Declared async void, so callers cannot await it or see its exceptions. Any failure is
		/// logged and shown as a warning here, and rows added before the failure stay in the grid.
		/// </summary>
		private async void GetColumnsAsync(string databaseName, string tableSchema, string tableName)
		{
			try
			{
				using (var objDBCommand = new Database.SSDbCommand(_objDBConnection))
				{
					objDBCommand.CreateStoredProcedureCommand("sptblGetColumns");

					objDBCommand.AddSqlParameter("@DatabaseName", databaseName);
					objDBCommand.AddSqlParameter("@TableSchema", tableSchema);
					objDBCommand.AddSqlParameter("@TableName", tableName);

					await objDBCommand.OpenConnectionAsync();
					using (SysDataSql.SqlDataReader reader = await objDBCommand.ExecuteReaderAsync())
					{
						// Each row from the reader becomes one grid row, in the order the
						// procedure returns them.
						while (reader.Read())
						{

							// The column info object is passed as the row's first cell value and kept
							// in the row's Tag.
							var objColumn = new DatabaseColumnInfo(
									reader["COLUMN_NAME"].ToString(),
									reader["IS_NULLABLE"].ToString() == "YES",
									reader["DATA_TYPE"].ToString(),
									reader["COLUMN_DEFAULT"].ToString(),
									reader["VALIDATION_REGEX"].ToString(),
									reader["VALIDATION_ERROR"].ToString(),
									Convert.ToInt32(reader["CHARACTER_MAXIMUM_LENGTH"]),
									Convert.ToInt32(reader["NUMERIC_PRECISION"]),
									Convert.ToInt32(reader["NUMERIC_SCALE"])
									);
							var rowIndex = gvTableColumns.Rows.Add(objColumn);
							gvTableColumns.Rows[rowIndex].Tag = objColumn;
							if (gvTableColumns.Rows[rowIndex].Tag != null)
							{
								// The type passed in is the Tag's own type, so the stored length
								// or precision is always the value shown when the grid is first
								// filled.
								UpdateLengthColumnValue(((DatabaseColumnInfo)gvTableColumns.Rows[rowIndex].Tag).ColumnType, rowIndex);
							}

						}//while (reader.Read())
						// Database and table objects are copied from the connection only after the
						// listing call has completed. The tree is rebuilt from that copy, so this
						// assignment must come before PopulateDatabaseTreeView.
						reader.Close();
					}//using (SysDataSql.SqlDataReader reader = objDBCommand.ExecuteReader())
				}//using (SSDBCommand objDBCommand = new SSDBCommand(_objDBConnection))

			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An error occurred while attempting to retrieve the list of columns");
			}
		}//GetColumns(string databaseName, string tableSchema, string tableName)

		/// <summary>
		/// Fetches the server listing and rebuilds the tree. Like GetColumnsAsync it cannot be
		/// awaited, and its errors are reported through the exception message.
		/// </summary>
		private async void GetDatabasesAsync()
		{
			try
			{

				using (var objDBCommand = new Database.SSDbCommand(_objDBConnection))
				{
					objDBCommand.CreateStoredProcedureCommand("spdbiGetDatabasesTablesViewsColumns");

					await objDBCommand.OpenConnectionAsync();
					await AddinUtilities.GetDatabaseObjectsListingAsync(objDBCommand);
					_lstDatabasesAndTablesOnServer = _objDBConnection.LstDatabasesAndTablesOnServer;
					PopulateDatabaseTreeView();
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(ex.Message);
			}

		}

		/// <summary>
		/// Disables the identity and default-value controls and hides the validation error list.
		/// </summary>
		private void DisableColumnRelatedControls()
		{
			chkIdentity.Enabled = false;
			tbllayoutDefaultValue.Enabled = false;
			lboValidationErrors.Visible = false;
		}

		/// <summary>
		/// Rebuilds the tree from scratch between BeginUpdate and EndUpdate so the control does not
		/// redraw for each node added. Databases with no objects, or with no objects of type Table,
		/// get no node. Node keys are the database name and "schema.name", and each table node's
		/// Tag holds its schema.
		/// </summary>
		public void PopulateDatabaseTreeView()
		{
			try
			{
				tvDatabaseAndTables.BeginUpdate();
				tvDatabaseAndTables.Nodes.Clear();

				foreach (var objDatabaseInfo in _lstDatabasesAndTablesOnServer.Where(d => d.Tables.Count > 0).ToList())
				{
					var lstTablesForDB = objDatabaseInfo.Tables.Where(t =>
						t.Type == TableType.Table
						).ToList();

					if (lstTablesForDB.Count > 0)
					{
						var dbNode = tvDatabaseAndTables.Nodes.Add(
								objDatabaseInfo.Name
								, objDatabaseInfo.Name
								, 2
								, 3);

						foreach (var tbl in lstTablesForDB)
						{
							dbNode.Nodes.Add(
									tbl.Schema + "." + tbl.Name
									, tbl.Schema + "." + tbl.Name
									, tbl.Type == TableType.Table ? 0 : 4
									, tbl.Type == TableType.Table ? 6 : 5
								).Tag = tbl.Schema;
						}


						// When a non-empty table filter is active, each database node is opened so
						// the matching tables are visible.
						if (this._isTableFilterActive)
						{
							if (this._currentTableFilter.Length > 0)
							{
								dbNode.Expand();
							}
						}
					}
				}

				// A lone database is expanded automatically, which saves the user a click.
				if (tvDatabaseAndTables.Nodes.Count == 1)
				{
					tvDatabaseAndTables.Nodes[0].Expand();
				}


				// An empty tree gets a single grey "Error" node.
				if (tvDatabaseAndTables.Nodes.Count == 0)
				{
					var errorNode = tvDatabaseAndTables.Nodes.Add("Error", "Error", 7, 8);
					errorNode.ForeColor = Color.DarkGray;
				}



				this.Invalidate();
				tvDatabaseAndTables.EndUpdate();
				tvDatabaseAndTables.Refresh();

				// The focus request is cleared once it has been honoured, so later rebuilds do not
				// take focus again.
				if (setDatabasesAndTablesFocus)
				{
					this.setDatabasesAndTablesFocus = false;
					this.tvDatabaseAndTables.Focus();
				}
			}
			catch (Exception ex)
			{
				AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg("An error occurred while attempting update your database connection. Please try to resubmit the connection information in the Connection dialog.");
			}

		}

		/// <summary>
		/// Opens the connection dialog on the current connection. The Excel cursor is reset to the
		/// default both before and after the modal dialog.
		/// </summary>
		private void CreateNewConnection()
		{
			dlgDatabaseConnection dlgNew = new dlgDatabaseConnection(this._objDBConnection, _SQLPasswordNotSavedInDocument, SSApplicationMode.UpdateBrivaRelTable, SSDocumentMode.UpdateBrivaRelTable, true, false, false);
			Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;
			var dlgReturn = dlgNew.ShowDialog(this);
			Globals.SSAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;

			// Only an OK result replaces the connection and unsaved password. The selected table
			// label and the column grid are cleared first so they do not show data from the old
			// server.
			if (dlgNew.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				this._objDBConnection = dlgNew.objUpdatedDBConnection;
				this._SQLPasswordNotSavedInDocument = dlgNew.strSQLPasswordNotSavedInDocument;
				this.lblDatabaseAndTable.Tag = null;
				this.lblDatabaseAndTable.Text = "";
				this.gvTableColumns.Rows.Clear();
				RetrieveDatabasesAndTables();
			}
		}

		/// <summary>
		/// Disposes the designer's component container, if it exists, before the base form is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	}
}
