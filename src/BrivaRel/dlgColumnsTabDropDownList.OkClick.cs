/*
 * Checks that a table's chosen key column and text columns are unique, optionally adds a unique
 * index, and closes the dialog with OK when this succeeds. Each database call runs on a background
 * task and is awaited, so the UI thread stays free while the progress bar shows. The key-column
 * check runs first, then the text-column check, then the index creation. All three steps share one
 * error string, which each call fills by reference. A query error stops the flow, while duplicates
 * only stop it if the user declines to proceed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrivaRel.Database;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class dlgColumnsTabDropDownList : Form
    {
        private bool IsSelectedTable(BrivaRel.GarvaNor.TableInfo x)
        {
            // Matches tables by SchemaAndName, not by reference, so a different TableInfo instance
            // for the same table still counts as selected. This relies on comboTables holding
            // TableInfo items, since the cast would fail otherwise.
            return x.SchemaAndName == ((BrivaRel.GarvaNor.TableInfo)comboTables.SelectedItem).SchemaAndName;
        }

        /// <summary>
        /// Every failure path re-enables OK and hides the progress bar before returning.
        /// DialogResult.OK is set only after both uniqueness checks pass, or the user answers Yes to
        /// proceed past the duplicates they find, and any index is created.
        /// </summary>
        private async void btnOk_ClickAsync(string strDatabase, string strSchema, string strTable, string strKeyColumn, List<string> lstTextColumns, string strWHEREClause, string strORDERBYClause, SSDBConnection objDBConnection, string strPassword, string strSeparator)
        {
            this.progressBar.Show();
            btnOk.Enabled = false;

            // Do unique key validation.
            List<List<string>> lstNonUniqueRows = new List<List<string>>();
            string strErrorMessage = "";

            string strContact = "Please contact " + Properties.Resources.ContactEmail + ".";
            // The lambda writes the returned duplicate rows into the captured list and passes the
            // error text back by ref. The call checks only the key column, passing 100 and the
            // WHERE clause through unchanged.
            var task1 = Task.Run(() => lstNonUniqueRows = Metadata.AreTableRowsUnique(strDatabase, strSchema, strTable, new List<string> { strKeyColumn }, objDBConnection, strPassword, ref strErrorMessage, 100, strWHEREClause));
            await task1;

            // The error text is tested before the duplicate list, so a failed query is never read
            // as a unique result.
            if (strErrorMessage.Length > 0)
            {
                DialogResult ExecutionSuccessDlgResult = MessageBox.Show(strErrorMessage + Environment.NewLine + Environment.NewLine + strContact, "Error!");
                btnOk.Enabled = true;
                this.progressBar.Hide();
                return;
            }
            else if (lstNonUniqueRows.Count > 0)
            {
                string strMessage = "";
                // Every duplicate row is listed here, each as its values joined by commas on its
                // own line, unlike the text-column check, which caps the list.
                foreach (List<string> row in lstNonUniqueRows)
                {
                    strMessage += string.Join(", ", row) + Environment.NewLine;
                }
                DialogResult ExecutionSuccessDlgResult = MessageBox.Show("The following is not unique in the destination:"
                    + strKeyColumn + ": " + Environment.NewLine + Environment.NewLine
                    + "Do you wish to proceed?  (This would generate an error the next time the table is opened.)" + Environment.NewLine
                    + strMessage, "Existing Duplicates Found", MessageBoxButtons.YesNo);
                if (ExecutionSuccessDlgResult != DialogResult.Yes)
                {
                    btnOk.Enabled = true;
                    this.progressBar.Hide();
                    return;
                }
            }

            // Check for Text Columns uniqueness:
            lstNonUniqueRows.Clear();
            // Reuses the same error string, which is still empty at this point because any earlier
            // error has already returned.
            var task2 = Task.Run(() => lstNonUniqueRows = Metadata.AreTableRowsUnique(strDatabase, strSchema, strTable, lstTextColumns, objDBConnection, strPassword, ref strErrorMessage, 100, strWHEREClause));
            await task2;

            if (strErrorMessage.Length > 0)
            {
                DialogResult ExecutionSuccessDlgResult = MessageBox.Show(strErrorMessage + Environment.NewLine + Environment.NewLine + strContact, "Error!");
                btnOk.Enabled = true;
                this.progressBar.Hide();
                return;
            }
            else if (lstNonUniqueRows.Count > 0)
            {
                string strMessage = "";
                // Shows at most 10 duplicates, for example 25 rows give 10 lines followed by
                // "...". Each line holds the first value, plus the second value after strSeparator
                // only when more than one text column was chosen.
                foreach (List<string> row in lstNonUniqueRows.Take(10))
                {
                    strMessage += row[0];
                    if (lstTextColumns.Count > 1)
                    {
                        strMessage += strSeparator + row[1];
                    }
                    strMessage += Environment.NewLine;
                }
                if (lstNonUniqueRows.Count > 10)
                {
                    strMessage += "..." + Environment.NewLine;
                }

                DialogResult ExecutionSuccessDlgResult = MessageBox.Show(
                    "The chosen Unique ID Column is unique, but the chosen Text Columns are not unique in the desintation:" + Environment.NewLine
                    + Environment.NewLine
                    + "Do you wish to proceed anyway?" + Environment.NewLine
                    + strMessage + Environment.NewLine + Environment.NewLine
                    + "(This would generate an error the next time the table is opened if the chosen Text Columns are not unique and you attempt an Update, Delete, Move to History, or Download to Worksheet.  To avoid this, go back and select different Text Columns.)", "Chosen Text Columns Are Not Unique", MessageBoxButtons.YesNo);
                if (ExecutionSuccessDlgResult != DialogResult.Yes)
                {
                    btnOk.Enabled = true;
                    this.progressBar.Hide();
                    return;
                }
            }

            // Create a unique index on the Columns
            if (strORDERBYClause.Length > 0)
            {
                // This step is reached only when an ORDER BY clause was supplied. The index name
                // joins the text column names, such as Name and Code giving [idxUniqueNameCode],
                // and every ] is doubled so the bracket quoting stays intact.
                string strIndexName = "[idxUnique" + String.Join("", lstTextColumns).Replace("]", "]]") + "]";
                // The ORDER BY clause is used verbatim as the index column list. The database,
                // schema and table names are bracket-quoted the same way as the index name.
                string strDDLSQLQuery = "CREATE UNIQUE INDEX " + strIndexName + " ON [" +
                    strDatabase.Replace("]", "]]") + "].[" + strSchema.Replace("]", "]]") + "].[" + strTable.Replace("]", "]]") + "] (" + strORDERBYClause + ")";

                bool ExecutionSuccess = false;
                // ExecuteSQLNonQuery reports success as a bool, and its error text comes back
                // through the shared ref string.
                var task = Task.Run(() => ExecutionSuccess = ExecuteSQL.ExecuteSQLNonQuery(strDDLSQLQuery, ref strErrorMessage, objDBConnection, strPassword));
                await task;

                if (!ExecutionSuccess)
                {
                    DialogResult ExecutionSuccessDlgResult = MessageBox.Show("The following SQL query could not be executed because of errors:" + Environment.NewLine + Environment.NewLine + "Error details:" + Environment.NewLine + strErrorMessage, "Error!");
                    btnOk.Enabled = true;
                    this.progressBar.Hide();
                    return;
                }
            }

            btnOk.Enabled = true;
            this.progressBar.Hide();
            // Reached only on the success path. The caller sees DialogResult.OK, and the form is
            // hidden rather than closed here.
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }
    }
}
