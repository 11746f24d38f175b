/*
 * Turns each row of the column grid into a DatabaseColumnInfo, checks the whole grid and returns
 * its problems as one text, and keeps the identity and default value controls below the grid in
 * step with the current row. The hidden IsIdentity, HasDefaultValue and DefaultValue cells hold
 * the state that those controls edit. CellEnter copies a row's cells into the controls, and the
 * CheckedChanged handlers copy control changes back into the current row's cells. Whenever the
 * code sets a checkbox itself, it detaches that checkbox's handler first and attaches it again
 * afterwards, so the change is not written back or warned about. A non-null row Tag is cast to
 * DatabaseColumnInfo and supplies values the grid doesn't show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Reading and checking the column grid, and the identity and default value controls below it.
    /// </summary>
    public partial class dlgEditExistingTableConfirmation : Form
    {
        #region Grid rows

        /// <summary>
        /// Builds the column definition a grid row shows. The Null? and Primary Key cells hold a bool
        /// (a user's click sets one too), the hidden check cells "True"/"False". A primary key column
        /// is never nullable.
        /// </summary>
        private DatabaseColumnInfo GetDatabaseColumnInfoFromGrid(DataGridViewRow row)
        {
            DatabaseColumnInfo column = new DatabaseColumnInfo();
            column.DatabaseColumnName = Convert.ToString(row.Cells["ColumnName"].Value) ?? "";

            string strDataType = Convert.ToString(row.Cells["ColumnDataType"].Value);
            if (!string.IsNullOrEmpty(strDataType))
            {
                // Enum.Parse throws unless the cell text is exactly the name of a
                // DatabaseColumnTypes member.
                column.ColumnType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), strDataType);
            }

            string strLength = Convert.ToString(row.Cells["Length"].Value) ?? "";
            int iLength;
            // Numeric text is taken as is, so "50" gives 50. "max" in any case gives -1. Otherwise
            // the loaded column's length is used, and with no Tag the length is left unset.
            if (int.TryParse(strLength, out iLength))
            {
                column.Length = iLength;
            }
            else if (strLength.Equals("Max", StringComparison.OrdinalIgnoreCase))
            {
                column.Length = -1;
            }
            else if (row.Tag != null)
            {
                // The grid shows no length for types that take none (and for binary types).
                column.Length = ((DatabaseColumnInfo)row.Tag).Length;
            }

            // Precision and scale are not editable in the grid; they come from the loaded column.
            if (row.Tag != null)
            {
                column.Precision = ((DatabaseColumnInfo)row.Tag).Precision;
                column.Scale = ((DatabaseColumnInfo)row.Tag).Scale;
            }

            column.IsPrimaryKey = IsCellChecked(row.Cells["IsPrimaryKey"]);
            // A row with both Primary Key and Null? checked gives IsNullable false.
            column.IsNullable = IsCellChecked(row.Cells["AllowNull"]) && !column.IsPrimaryKey;
            column.IsIdentity = IsCellChecked(row.Cells["IsIdentity"]);
            column.HasDefaultValue = IsCellChecked(row.Cells["HasDefaultValue"]);
            // DefaultValue is read only when the hidden flag cell is checked, so a stale value
            // left in an unchecked row is ignored.
            column.DefaultValue = column.HasDefaultValue ? Convert.ToString(row.Cells["DefaultValue"].Value) : null;

            if (row.Tag != null && !column.HasDefaultValue)
            {
                column.DefaultValue = ((DatabaseColumnInfo)row.Tag).HasDefaultValue ? null : ((DatabaseColumnInfo)row.Tag).DefaultValue;
            }

            return column;
        }

        private static bool IsCellChecked(DataGridViewCell cell)
        {
            bool bChecked;
            // Accepts a bool true or the text "True" in any case. Null, false, or text that is not
            // a bool all count as unchecked.
            return cell.Value != null && bool.TryParse(cell.Value.ToString(), out bChecked) && bChecked;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns the problems of the grid as one text, or "" when the table can be saved. With
        /// ignoreEmptyRows rows without a name are skipped (a row just added and not typed in yet).
        /// </summary>
        private string ValidateColumnsTable(bool ignoreEmptyRows)
        {
            // Messages are collected in grid order and returned one per line.
            List<string> lstErrors = new List<string>();
            // Names are compared without case, so "Id" and "ID" clash, and each repeat adds its
            // own message.
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int iIdentityColumns = 0;
            int iColumns = 0;

            foreach (DataGridViewRow row in gvTableColumns.Rows)
            {
                string strName = Convert.ToString(row.Cells["ColumnName"].Value) ?? "";
                if (strName.Trim().Length == 0)
                {
                    if (!ignoreEmptyRows)
                    {
                        lstErrors.Add("Row " + (row.Index + 1) + ": the column has no name.");
                    }
                    // A nameless row is not counted in iColumns and none of its other cells are
                    // checked.
                    continue;
                }
                iColumns++;

                if (!names.Add(strName))
                {
                    lstErrors.Add("Column " + strName + " appears more than once.");
                }

                string strDataType = Convert.ToString(row.Cells["ColumnDataType"].Value);
                if (string.IsNullOrEmpty(strDataType))
                {
                    lstErrors.Add("Column " + strName + " has no data type.");
                    // A row without a type skips the length and identity checks, because both need
                    // the parsed type.
                    continue;
                }

                // This throws for text that is not a member name. That exception is not caught
                // here.
                DatabaseColumnTypes columnType = (DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), strDataType);
                string strLength = Convert.ToString(row.Cells["Length"].Value) ?? "";
                int iLength;
                // Only the four character types have their length checked; every other type passes
                // with any length text.
                switch (columnType)
                {
                    case DatabaseColumnTypes.Nvarchar:
                    case DatabaseColumnTypes.Varchar:
                        // A loaded (n)varchar(max) column shows its stored length, -1.
                        if (!strLength.Equals("Max", StringComparison.OrdinalIgnoreCase) && !(int.TryParse(strLength, out iLength) && (iLength > 0 || iLength == -1)))
                        {
                            // "Max", "max", "-1" and "20" pass; "", "0", "-5" and "abc" fail.
                            lstErrors.Add("Column " + strName + " needs a length greater than 0 or Max.");
                        }
                        break;
                    case DatabaseColumnTypes.Nchar:
                    case DatabaseColumnTypes.Char:
                        // Fixed-length types don't accept Max or -1, so "0" or a blank cell fails
                        // and "10" passes.
                        if (!(int.TryParse(strLength, out iLength) && iLength > 0))
                        {
                            lstErrors.Add("Column " + strName + " needs a length greater than 0.");
                        }
                        break;
                }

                if (IsCellChecked(row.Cells["IsIdentity"]))
                {
                    // The row is counted even when its type is not allowed, so one row can give
                    // both messages.
                    iIdentityColumns++;
                    if (!IsIdentityType(columnType))
                    {
                        lstErrors.Add("Column " + strName + " can't be an identity column with type " + strDataType + ".");
                    }
                }
            }

            if (iIdentityColumns > 1)
            {
                lstErrors.Add("A table can have only one identity column.");
            }

            // With ignoreEmptyRows an empty grid gives no message.
            if (iColumns == 0 && !ignoreEmptyRows)
            {
                lstErrors.Add("The table needs at least one column.");
            }

            // An empty list joins to "", which callers take as a grid that can be saved.
            return string.Join(Environment.NewLine, lstErrors);
        }

        /// <summary>
        /// Names the key columns that allow NULL: a primary key column is saved as NOT NULL.
        /// Returns "" when nothing has to be adjusted.
        /// </summary>
        private string ExtraValidateCompositePrimaryKey()
        {
            // This reads the cells directly rather than calling GetDatabaseColumnInfoFromGrid.
            // That method already forces IsNullable false on key columns, so it would hide these
            // rows. Rows are not filtered by name, so a nameless key row lists an empty name.
            List<string> lstNullableKeys = gvTableColumns.Rows.Cast<DataGridViewRow>()
                .Where(row => IsCellChecked(row.Cells["IsPrimaryKey"]) && IsCellChecked(row.Cells["AllowNull"]))
                .Select(row => Convert.ToString(row.Cells["ColumnName"].Value))
                .ToList();

            if (lstNullableKeys.Count == 0)
            {
                return "";
            }

            return "The primary key columns " + string.Join(", ", lstNullableKeys) + " allow NULL values." + Environment.NewLine +
                "They will be changed to NOT NULL columns.";
        }

        private static bool IsIdentityType(DatabaseColumnTypes columnType)
        {
            // These six types are the only ones that return true. Both validation and the enabling
            // of the Identity checkbox rely on this list.
            return columnType == DatabaseColumnTypes.Int || columnType == DatabaseColumnTypes.Bigint ||
                columnType == DatabaseColumnTypes.Smallint || columnType == DatabaseColumnTypes.Tinyint ||
                columnType == DatabaseColumnTypes.Numeric || columnType == DatabaseColumnTypes.Decimal;
        }

        #endregion

        #region Identity and default value

        /// <summary>
        /// Only integer and exact numeric types can be identity columns: for other types the
        /// checkbox is disabled and the row loses its identity flag.
        /// </summary>
        private void UpdateIdentityCheckbox(DatabaseColumnTypes columnDataType, int rowIndex)
        {
            bool bIdentityAllowed = IsIdentityType(columnDataType);
            chkIdentity.Enabled = bIdentityAllowed;
            if (!bIdentityAllowed)
            {
                // The value is stored as the text "False", the form the hidden cells use and that
                // IsCellChecked parses.
                gvTableColumns.Rows[rowIndex].Cells["IsIdentity"].Value = false.ToString();
                // Detaching keeps chkIdentity_CheckedChanged from running. That handler would
                // otherwise write to the current grid row, which need not be rowIndex.
                chkIdentity.CheckedChanged -= chkIdentity_CheckedChanged;
                chkIdentity.Checked = false;
                chkIdentity.CheckedChanged += chkIdentity_CheckedChanged;
            }
        }

        private void chkIdentity_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // With no current cell, for example in an empty grid, the checkbox change is not
                // stored anywhere.
                if (gvTableColumns.CurrentCell == null)
                {
                    return;
                }
                int currentRow = gvTableColumns.CurrentCell.RowIndex;

                // A table has one identity column at most.
                if (chkIdentity.Checked && gvTableColumns.Rows.Cast<DataGridViewRow>().Any(row => row.Index != currentRow && IsCellChecked(row.Cells["IsIdentity"])))
                {
                    // Another row already carries the flag. The checkbox is reset with its handler
                    // detached so that the reset doesn't run this method again.
                    AddinUtilities.ShowWarningMsg("The table already has an identity column.");
                    chkIdentity.CheckedChanged -= chkIdentity_CheckedChanged;
                    chkIdentity.Checked = false;
                    chkIdentity.CheckedChanged += chkIdentity_CheckedChanged;
                    return;
                }

                // The flag is stored as "True" or "False" text, which IsCellChecked reads back.
                gvTableColumns.Rows[currentRow].Cells["IsIdentity"].Value = chkIdentity.Checked.ToString();
            }
            catch (Exception exGeneral)
            {
                AddinUtilities.HandleError(exGeneral.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to update identity");
            }
        }

        private void chkDefaultValue_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The textbox is enabled or disabled even when there is no current row to store
                // into.
                txtDefaultValue.Enabled = chkDefaultValue.Checked;
                if (gvTableColumns.CurrentCell == null)
                {
                    return;
                }
                int currentRow = gvTableColumns.CurrentCell.RowIndex;
                gvTableColumns.Rows[currentRow].Cells["HasDefaultValue"].Value = chkDefaultValue.Checked.ToString();
                // Unchecking sets the stored value to null but leaves the textbox text. Checking
                // again copies that text back into the cell.
                gvTableColumns.Rows[currentRow].Cells["DefaultValue"].Value = chkDefaultValue.Checked ? txtDefaultValue.Text : null;
            }
            catch (Exception exGeneral)
            {
                AddinUtilities.HandleError(exGeneral.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Failed to update default value");
            }
        }

        /// <summary>
        /// Shows the identity and default value of the current row below the grid. Also called
        /// with null arguments after the grid is rebuilt.
        /// </summary>
        private void gvTableColumns_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Both handlers are detached while the controls are loaded from the row, so that
                // loading doesn't write back to the grid or show the identity warning. The finally
                // block attaches them again even after an exception.
                chkIdentity.CheckedChanged -= chkIdentity_CheckedChanged;
                chkDefaultValue.CheckedChanged -= chkDefaultValue_CheckedChanged;

                // A null e uses the current cell's row, or -1 when there is no current cell, which
                // clears the controls below.
                int rowIndex = e != null ? e.RowIndex : (gvTableColumns.CurrentCell != null ? gvTableColumns.CurrentCell.RowIndex : -1);
                if (rowIndex < 0 || rowIndex >= gvTableColumns.Rows.Count)
                {
                    chkIdentity.Checked = false;
                    chkDefaultValue.Checked = false;
                    txtDefaultValue.Text = "";
                    txtDefaultValue.Enabled = false;
                }
                else
                {
                    DataGridViewRow row = gvTableColumns.Rows[rowIndex];
                    chkIdentity.Checked = IsCellChecked(row.Cells["IsIdentity"]);
                    string strDataType = Convert.ToString(row.Cells["ColumnDataType"].Value);
                    // An empty type leaves the checkbox enabled. Unlike UpdateIdentityCheckbox,
                    // this only sets Enabled and doesn't clear the row's identity flag.
                    chkIdentity.Enabled = string.IsNullOrEmpty(strDataType) || IsIdentityType((DatabaseColumnTypes)Enum.Parse(typeof(DatabaseColumnTypes), strDataType));
                    chkDefaultValue.Checked = IsCellChecked(row.Cells["HasDefaultValue"]);
                    txtDefaultValue.Text = Convert.ToString(row.Cells["DefaultValue"].Value) ?? "";
                    txtDefaultValue.Enabled = chkDefaultValue.Checked;
                }
            }
            catch (Exception exGeneral)
            {
                // Errors here are only logged; unlike the other handlers, no message is shown.
                AddinUtilities.HandleError(exGeneral.ToString(), MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                chkIdentity.CheckedChanged += chkIdentity_CheckedChanged;
                chkDefaultValue.CheckedChanged += chkDefaultValue_CheckedChanged;
            }
        }

        #endregion
    }
}
