/*
 * Runs a modal dialog that edits a working copy of one data driven column protection rule and
 * hands it back through updatedDataDrivenProtection. The Load handler fills the controls from that
 * copy and binds the shading mode combo, whose selection handler rewrites the three caption labels
 * and enables or disables the color link. The color link opens a nested color editor and copies
 * its results into the copy only on OK. OK checks all three references against the active workbook
 * before writing anything back, then closes with DialogResult.OK, while Cancel closes with
 * DialogResult.Cancel. Every handler catches its own exceptions, logs them and shows a warning
 * instead of letting them escape.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Modal editor for one data driven column protection rule: description, shading mode,
    /// protected range, column and row count references, and colors.
    /// </summary>
    public class dlgEditDataDrivenFormatting : Form
    {
        /// <summary>
        /// Owns the two image lists, which are created with this container, so Dispose releases
        /// them with it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ImageList imglstNodes;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Holds the range reference checked first on OK; its caption is lblCellRefColumnsToLock,
        /// the label in the table row above it.
        /// </summary>
        private System.Windows.Forms.TextBox txtCellsToProtect;
        private System.Windows.Forms.Label lblCellRefColumnsToLock;
        private System.Windows.Forms.ImageList imagelstButtons;
        /// <summary>
        /// Holds the column count reference; its caption is lblCellRefColumnsToUnlock, the label in
        /// the row above.
        /// </summary>
        private System.Windows.Forms.TextBox txtCellRefNumberOfColumns;
        private System.Windows.Forms.Label lblCellRefColumnsToUnlock;
        private System.Windows.Forms.TableLayoutPanel tablelayoutMain;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblCellRefRowsToUnlock;
        /// <summary>
        /// Holds the rows reference, stored as CellRefNumberOfRowsToUnprotect; its caption is
        /// lblCellRefRowsToUnlock.
        /// </summary>
        private System.Windows.Forms.TextBox txtCellRefNumberOfRows;
        private System.Windows.Forms.LinkLabel lnkProtectedColsSetColor;
        /// <summary>
        /// Bound in Load to a list of ColumnLockingTypes, so SelectedValue is an enum name string
        /// rather than an index.
        /// </summary>
        private System.Windows.Forms.ComboBox comboLockingColoring;
        private System.Windows.Forms.Label lblType;

        /// <summary>
        /// Combo item pairing the text shown to the user with the enum name used as the bound
        /// value.
        /// </summary>
        private class ColumnLockingTypes
        {
            
            /// <summary>
            /// The parameterless constructor lets Load build items with object initializers.
            /// </summary>
            public ColumnLockingTypes()
            {
            }

            

            /// <summary>
            /// Enum name string used as the combo's ValueMember; OK parses it back into the enum,
            /// so it must match a member name exactly.
            /// </summary>
            public string Value { get; set; }
            /// <summary>
            /// Caption used as the combo's DisplayMember; it is never compared or parsed.
            /// </summary>
            public string Text { get; set; }
        }

        /// <summary>
        /// Only the controls are built here; they are filled from the copy in the Load handler,
        /// which runs when the form is first shown.
        /// </summary>
        public dlgEditDataDrivenFormatting(GarvaNor.SSDataDrivenColumnProtection objDataDrivenProtectionToUpdate)
        {
            // Edits go to a new object built from the argument, never to the argument itself. The
            // caller reads the result from updatedDataDrivenProtection after an OK.
            updatedDataDrivenProtection = new GarvaNor.SSDataDrivenColumnProtection(objDataDrivenProtectionToUpdate);

            InitializeComponent();
        }

        /// <summary>
        /// Read by Load when the form is shown and written by OK and the color link, so a value
        /// assigned before showing is what the dialog displays.
        /// </summary>
        public GarvaNor.SSDataDrivenColumnProtection updatedDataDrivenProtection { get; set; }

        /// <summary>
        /// Fills the controls from the rule, putting defaults on the active sheet where a reference
        /// is empty.
        /// </summary>
        private void dlgEditDataDrivenFormatting_Load(object sender, EventArgs e)
        {
            

            try
            {
                // The list order fixes the combo order, so index 0 is ProtectAndColor and binding
                // first shows that mode's captions.
                List<ColumnLockingTypes> objComboItems = new List<ColumnLockingTypes>();
                objComboItems.Add(new ColumnLockingTypes { Text = "Format Protected Columns", Value = GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor.ToString() });
                objComboItems.Add(new ColumnLockingTypes { Text = "Format Unprotected Columns", Value = GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType.OnlyProtect.ToString() });
                objComboItems.Add(new ColumnLockingTypes { Text = "Format Protected and Unprotected Columns", Value = GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType.OnlyColor.ToString() });

                comboLockingColoring.ValueMember = "Value";
                comboLockingColoring.DisplayMember = "Text";
                // DataSource is set after ValueMember and DisplayMember so that SelectedValue
                // returns the Value string. Binding also raises SelectedIndexChanged, which sets
                // the labels for the first item before the stored type is selected.
                comboLockingColoring.DataSource = objComboItems;
                // Values are enum names, so the stored ColumnLockingType selects its item by name.
                // The same names are parsed back with Enum.Parse on OK.
                comboLockingColoring.SelectedValue = updatedDataDrivenProtection.ColumnLockingType.ToString();


                // The description is copied as is; OK writes it back without any check, so an
                // empty description is accepted.
                txtDescription.Text = updatedDataDrivenProtection.Description;

                // An empty reference is filled with a default cell on the active sheet. For a
                // sheet named Sheet1 this gives "=Sheet1!A1", and B1 and B2 for the two count
                // fields below.
                if (updatedDataDrivenProtection.CellRangeToProtect.Length > 0 )
                {

                    txtCellsToProtect.Text = updatedDataDrivenProtection.CellRangeToProtect;
                }
                else
                {
                    txtCellsToProtect.Text = @"=" + Globals.SSAddIn.Application.ActiveSheet.Name + @"!A1";
                }

                if (updatedDataDrivenProtection.CellRefNumberOfColumnsToProtect.Length > 0)
                {
                    txtCellRefNumberOfColumns.Text = updatedDataDrivenProtection.CellRefNumberOfColumnsToProtect;
                }
                else
                {
                    txtCellRefNumberOfColumns.Text = @"=" + Globals.SSAddIn.Application.ActiveSheet.Name + @"!B1";
                }


                
                if (updatedDataDrivenProtection.CellRefNumberOfRowsToUnprotect.Length > 0)
                {
                    txtCellRefNumberOfRows.Text = updatedDataDrivenProtection.CellRefNumberOfRowsToUnprotect;
                }
                else
                {
                    txtCellRefNumberOfRows.Text = @"=" + Globals.SSAddIn.Application.ActiveSheet.Name + @"!B2";
                }
            }
            catch (Exception ex)
            {

                // Errors are logged with the method name, then a warning is shown. The dialog
                // stays open either way.
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                // A failure part-way through leaves the fields set before it filled and the rest
                // at designer defaults, and the dialog still opens.
                AddinUtilities.ShowWarningMsg(@"Error Loading Data Driven Formatting Editor");
            }
            
        }

        /// <summary>
        /// Validates the three references against the active workbook, then writes every field back
        /// and closes with OK.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            

            try
            {
                // All three references are checked before any field is written. On the first
                // failure the method returns, so the rule is unchanged and the dialog stays open
                // for correction.
                if (txtCellsToProtect.Text.Length == 0 || ExcelWorkbookUtilities.IsNameAndReferenceValid(Globals.SSAddIn.Application.ActiveWorkbook, txtCellsToProtect.Text) == false ) {


                    // The first check also rejects empty text, so the workbook lookup runs only
                    // for nonempty input thanks to short-circuit evaluation.
                    AddinUtilities.ShowWarningMsg(@"Error Validating Cell Range To Protect." + Environment.NewLine + Environment.NewLine + @"Please enter the OLE style reference and try again (ex: =Sheet1!A1). You can alternatively provide a range name.");
                    return;

                }

                // Same test as above for the column count reference, which must also resolve in
                // the active workbook, not just on the active sheet.
                if (txtCellRefNumberOfColumns.Text.Length == 0 || ExcelWorkbookUtilities.IsNameAndReferenceValid(Globals.SSAddIn.Application.ActiveWorkbook, txtCellRefNumberOfColumns.Text) == false)
                {
                    

                    AddinUtilities.ShowWarningMsg(@"Error Validating Cell Reference that contains the Number Of Columns To Protect." + Environment.NewLine + Environment.NewLine + @"You can input the exact number of rows as well, but you must enter the OLE style reference and try again (ex: =Sheet1!A1). You can alternatively provide a range name.");
                    return;
                }

                // The rows reference is checked last; failing here still returns before any of the
                // four text fields is written.
                if (txtCellRefNumberOfRows.Text.Length == 0 || ExcelWorkbookUtilities.IsNameAndReferenceValid(Globals.SSAddIn.Application.ActiveWorkbook, txtCellRefNumberOfRows.Text) == false)
                {


                    AddinUtilities.ShowWarningMsg(@"Error Validating Cell Reference that contains the Number Of Rows Below The Data To Unprotect." + Environment.NewLine + Environment.NewLine + @"You can input the exact number of rows as well, but you must enter the OLE style reference and try again (ex: =Sheet1!A1). You can alternatively provide a range name.");
                    return;

                }


                // These four assignments happen before the enum parse, so if the parse throws, the
                // copy already holds the new text while the dialog stays open without an OK
                // result.
                updatedDataDrivenProtection.Description = txtDescription.Text;
                updatedDataDrivenProtection.CellRangeToProtect = txtCellsToProtect.Text;
                updatedDataDrivenProtection.CellRefNumberOfColumnsToProtect = txtCellRefNumberOfColumns.Text;
                updatedDataDrivenProtection.CellRefNumberOfRowsToUnprotect= txtCellRefNumberOfRows.Text;
                // SelectedValue is one of the enum names added in Load. Any other string makes
                // Enum.Parse throw, and the catch below keeps the dialog open.
                updatedDataDrivenProtection.ColumnLockingType = (GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType) Enum.Parse(typeof(GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType), comboLockingColoring.SelectedValue.ToString());

                
                // DialogResult must be OK before closing because the caller relies on it to decide
                // whether to keep updatedDataDrivenProtection.
                DialogResult = System.Windows.Forms.DialogResult.OK;
                // The form is hidden first and then closed, with DialogResult already set to OK.
                this.Hide();
                Close();

            }
            catch (Exception ex)
            {

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(@"Error Saving Changes Data Driven Formatting");
            }


          
        }

        /// <summary>
        /// Color edits made through the link were already applied to updatedDataDrivenProtection,
        /// so Cancel does not undo them in that object; only the returned DialogResult tells the
        /// caller to discard the copy.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
           

            try
            {
                
                // The designer also gives btnCancel DialogResult Cancel and makes it the form's
                // CancelButton, so Esc ends here too.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Hide();
                Close();

            }
            catch (Exception ex)
            {

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg(@"Error Cancelling Data Driven Formatting");
            }


            
        }

        /// <summary>
        /// Opens the color editor seeded with the rule's current colors and transparency flags.
        /// </summary>
        private void lnkProtectedColsSetColor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
           

            try
            {
                // The three colors and then the three transparency flags are passed by position,
                // protected columns, unprotected columns, protected rows, so this order must match
                // the editor's constructor.
                dlgEditColumnLockingColors objChangeColors = new dlgEditColumnLockingColors(updatedDataDrivenProtection.ProtectedColumnsColor, updatedDataDrivenProtection.UnprotectedColumnsColor,
                    updatedDataDrivenProtection.ProtectedRowsColor, updatedDataDrivenProtection.ProtectedColumnsIsTransparent, updatedDataDrivenProtection.UnprotectedColumnsIsTransparent, updatedDataDrivenProtection.ProtectedRowsIsTransparent);


                // ShowDialog blocks until the color editor closes; the test below reads the
                // editor's own DialogResult property.
                DialogResult objDialogResult = objChangeColors.ShowDialog();

                // Colors and transparency flags are copied back only when the color editor returns
                // OK. Cancelling it leaves the rule as it was.
                if (objChangeColors.DialogResult == DialogResult.OK)
                {
                    updatedDataDrivenProtection.ProtectedColumnsColor = objChangeColors.LockedColumnsColor;
                    updatedDataDrivenProtection.UnprotectedColumnsColor = objChangeColors.UnlockedColumnsColor;
                    updatedDataDrivenProtection.ProtectedRowsColor = objChangeColors.LockedRowsColor;
                    updatedDataDrivenProtection.ProtectedColumnsIsTransparent = objChangeColors.LockedColumnsTransparent;
                    updatedDataDrivenProtection.UnprotectedColumnsIsTransparent = objChangeColors.UnlockedColumnsTransparent;
                    updatedDataDrivenProtection.ProtectedRowsIsTransparent = objChangeColors.LockedRowsTransparent;
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here after its values have been read.
                objChangeColors.Dispose();
                
                
            }
            catch (Exception ex)
            {

                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error Changing Colors For Data Driven Formatting.");
            }
            
            
        }

        /// <summary>
        /// Compares SelectedValue with enum names as strings; any value other than ProtectAndColor
        /// or OnlyProtect falls to the last branch, which is where OnlyColor lands.
        /// </summary>
        private void comboLockingColoring_SelectedIndexChanged(object sender, EventArgs e)
        {
            

            try
            {

                // SelectedValue can be null while the list is being bound, so there is nothing to
                // act on yet.
                if ( comboLockingColoring.SelectedValue == null)
                {
                    return;
                }

                // The blank or zero meaning of each count field depends on the mode, so all three
                // labels are rewritten on every change.
                if  ( comboLockingColoring.SelectedValue.ToString() == GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor.ToString() )
                {
                    

                    lblCellRefColumnsToLock.Text = @"Number of Columns To Protect " + @"(blank cell or zero = lock everything):";
                    lblCellRefColumnsToUnlock.Text = @"Number of Columns to Unprotect (zero or blank = lock everything):";
                    lblCellRefRowsToUnlock.Text = @"Number of Rows to Unprotect Below Data (zero or blank = unlock entire columns):";

                    // The color link stays usable in this mode and in OnlyProtect, so colors can
                    // be changed before pressing OK.
                    lnkProtectedColsSetColor.Enabled = true;
                } else if  (comboLockingColoring.SelectedValue.ToString() == GarvaNor.SSDataDrivenColumnProtection.enumColumnLockingType.OnlyProtect.ToString() ) {

                        

                        lblCellRefColumnsToLock.Text = @"Number of Columns To Protect (zero or blank = lock nothing):";
                        lblCellRefColumnsToUnlock.Text = @"Number of Columns to Unprotect " + @"(blank cell or zero = lock everything):";
                        lblCellRefRowsToUnlock.Text = @"Number of Rows to Unprotect Below Data (zero or blank = lock entire columns):";
                    lnkProtectedColsSetColor.Enabled = true;
                } else
                    {

                        lblCellRefColumnsToLock.Text = @"Number of Columns To Protect " + @"(blank cell or zero = lock everything):";
                        lblCellRefColumnsToUnlock.Text = @"Number of Columns to Unprotect " + @"(blank cell or zero = lock everything):";
                        lblCellRefRowsToUnlock.Text = @"Number of Rows to Unprotect Below Data (zero or blank = lock entire columns):";

                    // The color editor is only reachable for the two single-side shading modes.
                    lnkProtectedColsSetColor.Enabled = false;
                }

           } catch (Exception ex)
            {
               // The handler can run during binding in Load, so an error here is reported with
               // this method's name rather than Load's.
               AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                AddinUtilities.ShowWarningMsg("Error Changing Locking/Coloring Options.");

            }
            

        }

        /// <summary>
        /// Only the container's components are disposed here; the controls added to the form are
        /// released by base.Dispose through its Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: eleven controls stacked in rows 0 to 10 of a one-column table with
        /// thirteen rows, the last fixed at 20 pixels, with OK and Cancel anchored bottom right
        /// below it. It also makes btnCancel the form's CancelButton and wires the Load, Click,
        /// LinkClicked and SelectedIndexChanged handlers. Layout is suspended while controls are
        /// added and resumed at the end so the table is laid out only once.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgEditDataDrivenFormatting));
            this.imglstNodes = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.imagelstButtons = new System.Windows.Forms.ImageList(this.components);
            this.txtCellsToProtect = new System.Windows.Forms.TextBox();
            this.lblCellRefColumnsToLock = new System.Windows.Forms.Label();
            this.txtCellRefNumberOfColumns = new System.Windows.Forms.TextBox();
            this.lblCellRefColumnsToUnlock = new System.Windows.Forms.Label();
            this.tablelayoutMain = new System.Windows.Forms.TableLayoutPanel();
            this.lblType = new System.Windows.Forms.Label();
            this.lnkProtectedColsSetColor = new System.Windows.Forms.LinkLabel();
            this.lblCellRefRowsToUnlock = new System.Windows.Forms.Label();
            this.txtCellRefNumberOfRows = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.comboLockingColoring = new System.Windows.Forms.ComboBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.tablelayoutMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // imglstNodes
            // 
            this.imglstNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstNodes.ImageStream")));
            this.imglstNodes.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Location = new System.Drawing.Point(316, 426);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Location = new System.Drawing.Point(397, 426);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // imagelstButtons
            // 
            this.imagelstButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagelstButtons.ImageStream")));
            this.imagelstButtons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // txtCellsToProtect
            // 
            this.txtCellsToProtect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCellsToProtect.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtCellsToProtect.Location = new System.Drawing.Point(3, 186);
            this.txtCellsToProtect.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.txtCellsToProtect.Name = "txtCellsToProtect";
            this.txtCellsToProtect.Size = new System.Drawing.Size(437, 23);
            this.txtCellsToProtect.TabIndex = 6;
            // 
            // lblCellRefColumnsToLock
            // 
            this.lblCellRefColumnsToLock.AutoSize = true;
            this.lblCellRefColumnsToLock.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblCellRefColumnsToLock.Location = new System.Drawing.Point(3, 168);
            this.lblCellRefColumnsToLock.Name = "lblCellRefColumnsToLock";
            this.lblCellRefColumnsToLock.Size = new System.Drawing.Size(330, 15);
            this.lblCellRefColumnsToLock.TabIndex = 5;
            this.lblCellRefColumnsToLock.Text = "Number of Columns To Protect (blank cell or zero = lock everything):";
            this.lblCellRefColumnsToLock.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCellRefNumberOfColumns
            // 
            this.txtCellRefNumberOfColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCellRefNumberOfColumns.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtCellRefNumberOfColumns.Location = new System.Drawing.Point(3, 240);
            this.txtCellRefNumberOfColumns.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.txtCellRefNumberOfColumns.Name = "txtCellRefNumberOfColumns";
            this.txtCellRefNumberOfColumns.Size = new System.Drawing.Size(437, 23);
            this.txtCellRefNumberOfColumns.TabIndex = 8;
            // 
            // lblCellRefColumnsToUnlock
            // 
            this.lblCellRefColumnsToUnlock.AutoSize = true;
            this.lblCellRefColumnsToUnlock.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblCellRefColumnsToUnlock.Location = new System.Drawing.Point(3, 222);
            this.lblCellRefColumnsToUnlock.Name = "lblCellRefColumnsToUnlock";
            this.lblCellRefColumnsToUnlock.Size = new System.Drawing.Size(340, 15);
            this.lblCellRefColumnsToUnlock.TabIndex = 7;
            this.lblCellRefColumnsToUnlock.Text = "Number of Columns to Unprotect (zero or blank = lock everything):";
            this.lblCellRefColumnsToUnlock.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tablelayoutMain
            // 
            this.tablelayoutMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablelayoutMain.AutoScroll = true;
            this.tablelayoutMain.ColumnCount = 1;
            this.tablelayoutMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tablelayoutMain.Controls.Add(this.lblType, 0, 2);
            this.tablelayoutMain.Controls.Add(this.lnkProtectedColsSetColor, 0, 4);
            this.tablelayoutMain.Controls.Add(this.lblCellRefColumnsToLock, 0, 5);
            this.tablelayoutMain.Controls.Add(this.txtCellsToProtect, 0, 6);
            this.tablelayoutMain.Controls.Add(this.lblCellRefColumnsToUnlock, 0, 7);
            this.tablelayoutMain.Controls.Add(this.txtCellRefNumberOfColumns, 0, 8);
            this.tablelayoutMain.Controls.Add(this.lblCellRefRowsToUnlock, 0, 9);
            this.tablelayoutMain.Controls.Add(this.txtCellRefNumberOfRows, 0, 10);
            this.tablelayoutMain.Controls.Add(this.lblName, 0, 0);
            this.tablelayoutMain.Controls.Add(this.txtDescription, 0, 1);
            this.tablelayoutMain.Controls.Add(this.comboLockingColoring, 0, 3);
            this.tablelayoutMain.Location = new System.Drawing.Point(12, 12);
            this.tablelayoutMain.Name = "tablelayoutMain";
            this.tablelayoutMain.RowCount = 13;
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablelayoutMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tablelayoutMain.Size = new System.Drawing.Size(460, 400);
            this.tablelayoutMain.TabIndex = 0;
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblType.Location = new System.Drawing.Point(3, 72);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(100, 15);
            this.lblType.TabIndex = 2;
            this.lblType.Text = "Locking/Coloring:";
            this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lnkProtectedColsSetColor
            // 
            this.lnkProtectedColsSetColor.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.DisabledLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lnkProtectedColsSetColor.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.Location = new System.Drawing.Point(3, 128);
            this.lnkProtectedColsSetColor.Name = "lnkProtectedColsSetColor";
            this.lnkProtectedColsSetColor.Size = new System.Drawing.Size(200, 30);
            this.lnkProtectedColsSetColor.TabIndex = 4;
            this.lnkProtectedColsSetColor.TabStop = true;
            this.lnkProtectedColsSetColor.Text = "Change Colors";
            this.lnkProtectedColsSetColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkProtectedColsSetColor.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkProtectedColsSetColor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProtectedColsSetColor_LinkClicked);
            // 
            // lblCellRefRowsToUnlock
            // 
            this.lblCellRefRowsToUnlock.AutoSize = true;
            this.lblCellRefRowsToUnlock.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblCellRefRowsToUnlock.Location = new System.Drawing.Point(3, 276);
            this.lblCellRefRowsToUnlock.Name = "lblCellRefRowsToUnlock";
            this.lblCellRefRowsToUnlock.Size = new System.Drawing.Size(420, 15);
            this.lblCellRefRowsToUnlock.TabIndex = 9;
            this.lblCellRefRowsToUnlock.Text = "Number of Rows to Unprotect Below Data (zero or blank = unlock entire columns):";
            this.lblCellRefRowsToUnlock.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCellRefNumberOfRows
            // 
            this.txtCellRefNumberOfRows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCellRefNumberOfRows.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtCellRefNumberOfRows.Location = new System.Drawing.Point(3, 294);
            this.txtCellRefNumberOfRows.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.txtCellRefNumberOfRows.Name = "txtCellRefNumberOfRows";
            this.txtCellRefNumberOfRows.Size = new System.Drawing.Size(437, 23);
            this.txtCellRefNumberOfRows.TabIndex = 10;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblName.Location = new System.Drawing.Point(3, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(70, 15);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Description:";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtDescription.Location = new System.Drawing.Point(3, 18);
            this.txtDescription.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(437, 23);
            this.txtDescription.TabIndex = 1;
            // 
            // comboLockingColoring
            // 
            this.comboLockingColoring.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboLockingColoring.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.comboLockingColoring.FormattingEnabled = true;
            this.comboLockingColoring.Location = new System.Drawing.Point(3, 90);
            this.comboLockingColoring.Name = "comboLockingColoring";
            this.comboLockingColoring.Size = new System.Drawing.Size(437, 23);
            this.comboLockingColoring.TabIndex = 3;
            this.comboLockingColoring.SelectedIndexChanged += new System.EventHandler(this.comboLockingColoring_SelectedIndexChanged);
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            this.colorDialog1.SolidColorOnly = true;
            // 
            // dlgEditDataDrivenFormatting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 461);
            this.Controls.Add(this.tablelayoutMain);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Name = "dlgEditDataDrivenFormatting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Data Driven Formatting";
            this.Load += new System.EventHandler(this.dlgEditDataDrivenFormatting_Load);
            this.tablelayoutMain.ResumeLayout(false);
            this.tablelayoutMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
