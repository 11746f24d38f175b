/*
 * Runs the lookup-source pickers of this dialog as a chain of BackgroundWorker jobs: foreign keys,
 * then databases, then the tables of the chosen database, then the columns of the chosen table,
 * each step fed by a selection in the previous combo box. The handlers that start a worker attach
 * its DoWork and RunWorkerCompleted handlers just before RunWorkerAsync, and each worker handler
 * here removes itself as its first step, so one run fires one pair and the next run can attach
 * them again. DoWork handlers call the Metadata queries off the UI thread and pass the list back
 * through e.Result and any error text through the shared _strErrorMsg field; completed handlers
 * stop the chain when that text is non-empty. The chosen database and table travel through
 * objUpdatedLookupColumn and are stored there before the worker that reads them starts. The
 * remaining code deletes the lookup, confirms before the unique-values load, and checks a lookup
 * definition or a fixed item list.
 */
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgColumnsTabDropDownList : Form
    {
        #region EventHandlers

        /// <summary>
        /// Starts the background load of the distinct values in the mapped column. When the
        /// fixed-item textbox is active it first asks for confirmation, because the message warns
        /// that this textbox will be updated; the progress bar is shown and the worker started only
        /// after that, so a cancel leaves the form as it was.
        /// </summary>
        private void lnkbtnGetUniqueValuesInColumn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {                                                                            
                // _isFixedListTextBoxActive alone decides whether the confirmation is asked; when
                // it is false the load starts straight away.
                if (_isFixedListTextBoxActive)
                {
                    // OKCancel with Button2 as the default makes Enter choose Cancel. The text
                    // lists the mapped database, schema, table and column name, each on its own
                    // line, under the Column Name label.
                    if (MessageBox.Show("Warning:" + @"This action will update the textbox that contains a Fixed Item list" + Environment.NewLine + Environment.NewLine +
                                        "Column Name: " + _MappedToDatabase + Environment.NewLine +
                                        _MappedToSchema + Environment.NewLine +
                                        _MappedToTable + Environment.NewLine +
                                        _DatabaseColumnName + Environment.NewLine +
                                        "All items are concatenated by semicolon", 
                                        "Warning", 
                                        MessageBoxButtons.OKCancel, 
                                        MessageBoxIcon.Warning, 
                                        MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                    { return; }
                    
                }
                         
                progressBar.Show();                            
                // The handlers are attached on each click, right before RunWorkerAsync, so the
                // worker calls them for this load.
                _bwGetUniqueColumnValues.DoWork += new System.ComponentModel.DoWorkEventHandler(bwGetUniqueColumnValues_DoWork);
                _bwGetUniqueColumnValues.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetUniqueColumnValues_RunWorkerCompleted);
                _bwGetUniqueColumnValues.RunWorkerAsync();


            }
            catch (System.Exception ex)
            {
                // GetCurrentMethod().Name passes this handler's name to the error log, while the
                // warning shown to the user carries its own fixed label.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the data for this column (bwGetUniqueColumnValues_DoWork)");
            }

        }

        /// <summary>
        /// Asks Yes/No before dropping the lookup. On Yes it marks the result as a deletion, copies
        /// the column name into objUpdatedLookupColumn so that object names the column whose lookup
        /// is dropped, sets DialogResult to OK and hides the form. On No nothing changes and the
        /// dialog stays open.
        /// </summary>
        private void lnkbtnDelete_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {                
                // Button2, which is No, is the default, so pressing Enter keeps the lookup.
                if (MessageBox.Show("Are you sure you want to delete this Lookup definition for this column?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    IsDeleted = true;
                    objUpdatedLookupColumn.DatabaseColumnName = _DatabaseColumnName;
                    DialogResult = DialogResult.OK;
                    Hide();                    
                }
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred.  Please try again. (lnkbtnDelete_LinkClicked)");                
            }

        }
        

        /// <summary>
        /// Loads the tables of the database picked in comboDatabases. Only items after the first
        /// start a load: index 0 and -1, meaning no selection, are ignored.
        /// </summary>
        private void comboDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                // RunWorkerAsync throws InvalidOperationException on a busy worker, and attaching
                // the handlers again while a run is pending would leave a second subscription,
                // since each handler removes only one. The IsBusy test prevents both.
                if (this.comboDatabases.SelectedIndex > 0 && !_bwGetTables.IsBusy)
                {
                    progressBar.Show();                    
                    // Stored before the run because bwGetTables_DoWork reads the database name
                    // from objUpdatedLookupColumn on the worker thread.
                    objUpdatedLookupColumn.LookupInDatabase = this.comboDatabases.SelectedItem.ToString();                    
                    _bwGetTables.DoWork += new System.ComponentModel.DoWorkEventHandler(bwGetTables_DoWork);
                    _bwGetTables.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetTables_RunWorkerCompleted);
                    _bwGetTables.RunWorkerAsync();


                }
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred loading tables in the selected database (comboTables_SelectedIndexChanged)");
            }

        }

        /// <summary>
        /// Loads the columns of the table picked in comboTables. As with databases, index 0 and no
        /// selection are ignored.
        /// </summary>
        private void comboTables_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                if (this.comboTables.SelectedIndex > 0)
                {
                    // The selected item is cast to TableInfo and matched by SchemaAndName against
                    // _lstTablesInSelectedDB, the list the combo is bound to. Find gives null when
                    // nothing matches. It has to be stored before the run because
                    // bwGetColumns_DoWork reads Schema and Name from LookupTable.
                    objUpdatedLookupColumn.LookupTable = _lstTablesInSelectedDB.Find(x => x.SchemaAndName == ((TableInfo)this.comboTables.SelectedItem).SchemaAndName);
                    progressBar.Show();
                    _bwGetColumns.DoWork += new System.ComponentModel.DoWorkEventHandler(bwGetColumns_DoWork);
                    _bwGetColumns.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetColumns_RunWorkerCompleted);
                    _bwGetColumns.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred loading columns from the selected table (comboTables_SelectedIndexChanged)");
            }

        }

        /// <summary>
        /// Disposes the form once it has closed, releasing it and its controls; any failure during
        /// disposal is logged and reported by the catch.
        /// </summary>
        private void dlgSelectRange_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {                               
                this.Dispose();
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An unexpected error occurred closing the DDLLookup dialog (dlgEditConstraints_FormClosed)");
            }

        }

        // Async validation of all settings defined in this dialog
        private async void ValidateDDLLookupAsync(string strDatabase, string strSchema, string strTable, string strKeyColumn,
                                                  List<string> lstTextColumns, string strSeparator, 
                                                  string strWHEREClause, string strORDERBYClause,
                                                  SSDBConnection objDBConnection, string strPassword)
        {
            // Awaits the DBMS check of the lookup settings. The call is made on objDBConnection
            // but is handed the form's _databaseConnection and _SQLPasswordNotSavedInDocument
            // fields. When started from the UI thread, the code after the await resumes there, so
            // the message boxes open on that thread.
            string errorMsg = await objDBConnection.ValidateDDLLookup(strDatabase, strSchema, strTable, strKeyColumn,
                                                                      lstTextColumns, strSeparator, 
                                                                      strWHEREClause, strORDERBYClause,
                                                                      _databaseConnection, _SQLPasswordNotSavedInDocument);
            // An empty message means the lookup passed. Any other text is the error returned from
            // the DBMS and is shown unchanged after a fixed header line.
            if (errorMsg.Length > 0)
            {
                AddinUtilities.ShowInfoMsg("Unable to validate this lookup set-up, message from DBMS:" + Environment.NewLine + errorMsg);                
            }
            else
            {
                MessageBox.Show("Successful validation of Dropdown list lookup definition", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Returns false when duplicates exist, after listing them in a message box. It returns
        /// true when every value is distinct, including when the list is empty. Only Value is
        /// compared, with ordinal, case-sensitive string equality. For example, values A, B, A, C,
        /// B give the message "A,B", while "a" and "A" are not counted as duplicates.
        /// </summary>
        private bool ValidateDDLHasUniqueItemsFromList(SSDesignerColumnLookup objDesignerLookup)
        {
            // read from objDesigner the keyvalue pairs that build the dropdownlist, and check for duplicates
            List<KeyValuePair> lstKeyValuePairs = objDesignerLookup.GetListWithFixedItems();

            // return a list of the duplicates
            List<string> lstDuplicates = lstKeyValuePairs.Select(x => x.Value).ToList().
                                                            GroupBy(n => n).
                                                            Where(n => n.Count() > 1).
                                                            Select(n => n.Key).ToList();

            // Show information message with the duplicates, list them sperated by comma
            if (lstDuplicates.Count > 0)
            {
                // Duplicates are listed in the order of their first occurrence, because GroupBy
                // keeps that order. This overload shows only an OK button and no icon.
                MessageBox.Show("Warning:" + Environment.NewLine + Environment.NewLine +
                                "There are duplicates in the list of items that make this dropdown list" + Environment.NewLine +
                                "The following items are duplicated: " + Environment.NewLine +
                                string.Join(",", lstDuplicates), 
                                "Validation failed");

                return false;
            }
            else
            { return true; }
        }
               

        #endregion EventHandlers

        #region BackgroundWorkers        

        /// <summary>
        /// Worker-thread half of the foreign-key load for the mapped database, schema and table.
        /// Removing the handler first means that the next time it is attached, the worker runs it
        /// once. A new delegate for the same method and target compares equal, so it removes the
        /// stored one.
        /// </summary>
        private void bwGetForeignKeys_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {                
                _bwGetForeignKeys.DoWork -= new System.ComponentModel.DoWorkEventHandler(bwGetForeignKeys_DoWork);
                // Metadata.GetForeignKeys writes any error into this local through ref. It starts
                // empty, so it stays empty if no error is reported.
                string strErrorMsg = "";
                e.Result = BrivaRel.Database.Metadata.GetForeignKeys(_MappedToDatabase,
                                                                       _MappedToSchema,
                                                                       _MappedToTable,
                                                                       ref strErrorMsg,
                                                                       _databaseConnection, _SQLPasswordNotSavedInDocument);
                // Copied to the shared field that bwGetForeignKeys_RunWorkerCompleted checks
                // before it uses e.Result.
                _strErrorMsg = strErrorMsg;

            }
            catch (System.Exception ex)
            {
                {
                    AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                    // The exception is swallowed, so the worker completes normally with e.Result
                    // unset. Setting _strErrorMsg here makes the completed handler show the
                    // message and stop before the database load.
                    _strErrorMsg = ex.Message;
                    // A timeout gets the shared connection-timeout text and any other error a
                    // fixed warning. Both boxes are shown from the worker thread.
                    if (ex is System.TimeoutException)
                    {
                        AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                    }                    
                    else
                    {
                        AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the Foreign Keys in this worksheet (bwGetForeignKeys_DoWork)");
                    }
                }
            }


        }

        /// <summary>
        /// Second half of the foreign-key load. On success it keeps the keys and starts the
        /// database worker. On error it shows the message, hides the progress bar and ends the
        /// chain there.
        /// </summary>
        private void bwGetForeignKeys_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Removed first, so that a later run, which attaches the handler again, calls it
                // only once.
                _bwGetForeignKeys.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetForeignKeys_RunWorkerCompleted);

                // el atributo de clase _lstTablesInSelectedDB no se puede acceder directamente desde la classe, ya que estamos dentro un thread en bg,
                // por lo tanto realizamos un check si se puede acceder, antes de leer el resultado del Async thread
                // usando un invokerequired method: http://stackoverflow.com/questions/714666/invokerequired-method-always-returns-false

                if (this.InvokeRequired)
                {
                    // BeginInvoke queues the block on the form's UI thread and returns at once, so
                    // this handler can finish before the block runs. The returned IAsyncResult is
                    // not read.
                    IAsyncResult result = this.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate ()
                                                            {
                         
                                                                if (_strErrorMsg.Length > 0)
                                                                {
                                                                    AddinUtilities.ShowInfoMsg(_strErrorMsg);
                                                                    progressBar.Hide();
                                                                    return;
                                                                }  
                                                                
                                                                // Kept for the later completed handlers, which
                                                                // search it by Database and by Table to preselect
                                                                // defaults.
                                                                _lstForeignKeys = (List<SSForeignKey>)e.Result;
                                                                // Attached right before RunWorkerAsync. Both
                                                                // database handlers remove themselves when they run,
                                                                // so each load fires them once.
                                                                _bwGetDatabases.DoWork += new System.ComponentModel.DoWorkEventHandler(bwGetDatabases_DoWork);
                                                                _bwGetDatabases.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetDatabases_RunWorkerCompleted);
                                                                _bwGetDatabases.RunWorkerAsync();
                                                                                                                          
                                                            }
                                     ));

                }
                else
                {
                    // Direct path, taken when this handler already runs on the UI thread, as
                    // RunWorkerCompleted does when the worker was started from that thread.
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    _lstForeignKeys = (List<SSForeignKey>)e.Result;
                    _bwGetDatabases.DoWork += new System.ComponentModel.DoWorkEventHandler(bwGetDatabases_DoWork);
                    _bwGetDatabases.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetDatabases_RunWorkerCompleted);
                    _bwGetDatabases.RunWorkerAsync();
                    // Unlike the queued branch, this path also hides the progress bar and enables
                    // comboDatabases right after starting the database worker, before any database
                    // is bound.
                    progressBar.Hide();
                    comboDatabases.Enabled = true;
                }
            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Failures caught here come from the UI-side steps, for example starting the
                // database worker while it is still busy.
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the databases in your server (bwGetForeignKeys_RunWorkerCompleted)");
                }
            }

        }

        /// <summary>
        /// Worker-thread query for the server's database list. It detaches itself first, like the
        /// other DoWork handlers, and hands the list to bwGetDatabases_RunWorkerCompleted through
        /// e.Result and the error text through _strErrorMsg.
        /// </summary>
        private void bwGetDatabases_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {                
                _bwGetDatabases.DoWork -= new System.ComponentModel.DoWorkEventHandler(bwGetDatabases_DoWork);                            

                string strErrorMsg = "";
                // The connection and the password not saved in the document are passed with every
                // Metadata call in this file.
                e.Result = BrivaRel.Database.Metadata.GetDatabases(ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument, true);
                _strErrorMsg = strErrorMsg;

            }
            catch (System.Exception ex)
            {
                // A timeout shows the shared timeout text and any other error a fixed warning. The
                // exception is caught here, so it does not reach e.Error in the completed handler.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the databases in your server (bwGetDatabases_DoWork)");
                }
            }


        }
        
        /// <summary>
        /// Binds the database list to comboDatabases and picks a starting database: the one the
        /// existing lookup already uses, or else the mapped database.
        /// </summary>
        private void bwGetDatabases_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Eliminates the unlimited loop, in case of exception, this thread was raised twice
                _bwGetDatabases.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetDatabases_RunWorkerCompleted);

                // el atributo de clase _lstTablesInSelectedDB no se puede acceder directamente desde la classe, ya que estamos dentro un thread en bg,
                // por lo tanto realizamos un check si se puede acceder, antes de leer el resultado del Async thread
                // usando un invokerequired method: http://stackoverflow.com/questions/714666/invokerequired-method-always-returns-false

                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate ()
                                                         {
                                                             
                                                             // Non-empty error text from the worker ends the
                                                             // chain here. No list is bound and comboDatabases is
                                                             // not enabled by this step.
                                                             if (_strErrorMsg.Length > 0)
                                                             {
                                                                 AddinUtilities.ShowInfoMsg(_strErrorMsg);
                                                                 progressBar.Hide();
                                                                 return;
                                                             }  

                                                            _lstDatabases = (List<string>)e.Result;                                                            
                                                            // Binding a new DataSource moves the selection to
                                                            // the first item. comboDatabase_SelectedIndexChanged
                                                            // ignores index 0, so binding alone loads no tables.
                                                            this.comboDatabases.DataSource = _lstDatabases;
                                                            this.comboDatabases.DisplayMember = "Name";
                                                            progressBar.Hide();
                                                            
                                                            comboDatabases.Enabled = true;                                                                                         
                                                            // Setting Text to a name in the list selects that
                                                            // item, which raises SelectedIndexChanged and so
                                                            // starts the table load for it. A stored
                                                            // LookupInDatabase wins. Otherwise both remaining
                                                            // branches give _MappedToDatabase, because the
                                                            // foreign key is matched on that same value. With no
                                                            // stored database and a mapped database of Sales,
                                                            // the text becomes Sales either way.
                                                            if (_objExistingLookupColumn.LookupInDatabase.Length > 0)
                                                            { comboDatabases.Text = _objExistingLookupColumn.LookupInDatabase; }
                                                            else
                                                            {
                                                                var m = _lstForeignKeys.Find(x => x.Database == _MappedToDatabase);
                                                                if (m != null)
                                                                {comboDatabases.Text = m.Database;}
                                                                else 
                                                                {comboDatabases.Text = _MappedToDatabase;}
                                                                
                                                            }
                                                         }
                                     ));

                }
                else
                {
                    // Direct path, with the same error stop, binding and preselection as the
                    // queued block above.
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    _lstDatabases = (List<string>)e.Result;
                    this.comboDatabases.DataSource = _lstDatabases;
                    this.comboDatabases.DisplayMember = "Name";
                    progressBar.Hide();

                    comboDatabases.Enabled = true;
                    if (_objExistingLookupColumn.LookupInDatabase.Length > 0)
                    { comboDatabases.Text = _objExistingLookupColumn.LookupInDatabase; }
                    else
                    {
                        var m = _lstForeignKeys.Find(x => x.Database == _MappedToDatabase);
                        if (m != null)
                        { comboDatabases.Text = m.Database; }
                        else
                        { comboDatabases.Text = _MappedToDatabase; }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A timeout gets the shared timeout text and any other failure in binding or
                // preselection a fixed warning.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the databases in your server (bwGetDatabases_RunWorkerCompleted)");
                }
            }

        }

        /// <summary>
        /// Worker-thread query for the tables of objUpdatedLookupColumn.LookupInDatabase, the
        /// database stored by comboDatabase_SelectedIndexChanged before it started this worker. The
        /// result is cast to a list of TableInfo by bwGetTables_RunWorkerCompleted.
        /// </summary>
        private void bwGetTables_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Detached first, so the next selection that attaches it again gets one call per
                // run.
                _bwGetTables.DoWork -= new System.ComponentModel.DoWorkEventHandler(bwGetTables_DoWork);                
                string strErrorMsg = "";                
                e.Result = BrivaRel.Database.Metadata.GetDatabaseTables(objUpdatedLookupColumn.LookupInDatabase, true, ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument); 
                _strErrorMsg = strErrorMsg;

            }
            catch (System.Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the databases in your server (bwGetDatabases_RunWorkerCompleted)");
                }
            }


        }

        /// <summary>
        /// Binds the table list to comboTables and preselects a table: the existing lookup's table
        /// when FindString finds it, else the table referenced by the mapped table's foreign key,
        /// else none.
        /// </summary>
        private void bwGetTables_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Eliminates the unlimited loop, in case of exception, this thread was raised twice
                _bwGetTables.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(bwGetTables_RunWorkerCompleted);

                // el atributo de clase _lstTablesInSelectedDB no se puede acceder directamente desde la classe, ya que estamos dentro un thread en bg,
                // por lo tanto realizamos un check si se puede acceder, antes de leer el resultado del Async thread
                // usando un invokerequired method: http://stackoverflow.com/questions/714666/invokerequired-method-always-returns-false

                if (this.InvokeRequired)
                {
                    IAsyncResult result = this.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate ()
                                                            {
                                                                 if (_strErrorMsg.Length > 0)
                                                                 {
                                                                     AddinUtilities.ShowInfoMsg(_strErrorMsg);
                                                                     progressBar.Hide();
                                                                     return;
                                                                 }

                                                            _lstTablesInSelectedDB =(List<TableInfo>)e.Result;                                                            
                                                            // Binding moves the selection to index 0, which
                                                            // comboTables_SelectedIndexChanged skips. Only a
                                                            // preselection below can start the column load, by
                                                            // selecting an item through Text.
                                                            comboTables.DataSource = _lstTablesInSelectedDB;
                                                            comboTables.DisplayMember = "SchemaAndName";
                                                            progressBar.Hide();
                                                            
                                                            comboTables.Enabled = true;
                                                            // This nested check reaches the same result as the
                                                            // combined condition in the direct path below.
                                                            if (_objExistingLookupColumn.LookupTable != null)
                                                            {
                                                                // FindString is a case-insensitive prefix match on
                                                                // each item's displayed text. So the existing
                                                                // table's SchemaAndName only has to match the start of an
                                                                // item's text, and -1 means no match.
                                                                if (comboTables.FindString(_objExistingLookupColumn.LookupTable.SchemaAndName) != -1)
                                                                {comboTables.Text = _objExistingLookupColumn.LookupTable.SchemaAndName;}
                                                                else
                                                                {
                                                                        // Falls back to the first foreign key whose Table
                                                                        // equals _MappedToTable and shows the table that key
                                                                        // points to through FKTable. When no key matches,
                                                                        // Text is left unchanged.
                                                                        var n = _lstForeignKeys.Find(x => x.Table == _MappedToTable);
                                                                        if (n != null)
                                                                        { comboTables.Text = n.FKTable.SchemaAndName; }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // With no stored table, the same foreign-key
                                                                // fallback applies.
                                                                var n = _lstForeignKeys.Find(x => x.Table == _MappedToTable);
                                                                if (n != null)
                                                                { comboTables.Text = n.FKTable.SchemaAndName; }

                                                            }
                                                         }
                                     ));

                }
                else
                {
                    if (_strErrorMsg.Length > 0)
                    {
                        AddinUtilities.ShowInfoMsg(_strErrorMsg);
                        progressBar.Hide();
                        return;
                    }

                    _lstTablesInSelectedDB = (List<TableInfo>)e.Result;
                    comboTables.DataSource = _lstTablesInSelectedDB;
                    comboTables.DisplayMember = "SchemaAndName";
                    progressBar.Hide();

                    comboTables.Enabled = true;
                    // Same choice as the queued branch, with the null test and the FindString test
                    // joined by &&. A missing stored table and an unmatched one both take the
                    // foreign-key fallback.
                    if (_objExistingLookupColumn.LookupTable != null && comboTables.FindString(_objExistingLookupColumn.LookupTable.SchemaAndName) != -1)
                    { comboTables.Text = _objExistingLookupColumn.LookupTable.SchemaAndName; }
                    else
                    {
                        var n = _lstForeignKeys.Find(x => x.Table == _MappedToTable);
                        if (n != null)
                        { comboTables.Text = n.FKTable.SchemaAndName; }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A timeout gets the shared timeout text and any other failure while binding or
                // preselecting a fixed warning.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the databases in your server (bwGetDatabases_RunWorkerCompleted)");
                }
            }

        }

        /// <summary>
        /// Worker-thread query for the columns of the chosen table. It reads the database, schema
        /// and name from objUpdatedLookupColumn, as set by the two selection handlers before this
        /// worker starts.
        /// </summary>
        private void bwGetColumns_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                _bwGetColumns.DoWork -= new System.ComponentModel.DoWorkEventHandler(bwGetColumns_DoWork);                            
                string strErrorMsg = "";
                // A null LookupTable, left when Find in comboTables_SelectedIndexChanged matched
                // nothing, throws on the Schema read and lands in the catch below.
                e.Result = BrivaRel.Database.Metadata.GetTableColumns(objUpdatedLookupColumn.LookupInDatabase, objUpdatedLookupColumn.LookupTable.Schema, objUpdatedLookupColumn.LookupTable.Name, ref strErrorMsg, _databaseConnection, _SQLPasswordNotSavedInDocument);
                // Shared with the completed handler, which decides from it whether to use
                // e.Result.
                _strErrorMsg = strErrorMsg;

            }
            catch (System.Exception ex)
            {
                // The error is logged with this handler's name. A timeout shows the shared timeout
                // text, and any other error a column-specific warning shown from the worker
                // thread.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                if (ex is System.TimeoutException)
                {
                    AddinUtilities.ShowWarningMsg(Constants.SS_Error_SQLConnectionTimeOut);
                }
                else
                {
                    AddinUtilities.ShowWarningMsg("An unexpected error occurred while loading the columns in the selected table (bwGetColumns_DoWork)");
                }
            }
        }
        #endregion BackgroundWorkers

    }
}
