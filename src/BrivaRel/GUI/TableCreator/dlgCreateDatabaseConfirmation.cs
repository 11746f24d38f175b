/*
 * Creates a new database on an existing server connection through a small dialog. The constructor
 * stores the connection and password, and the Load and Ok handlers both use them for their server
 * calls: Load fills the collation combo, and Ok runs CREATE DATABASE. Ok checks the name and
 * collation, builds and executes the command, then sets DialogResult to OK on success or Retry on
 * rejected input. Otherwise it leaves the Cancel that the button already set. Errors are logged or
 * shown as warnings instead of being thrown to the caller.
 */
using Microsoft.Data.SqlClient;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace BrivaRel.GUI.TableCreator
{
    /// <summary>
    /// Modal dialog that issues CREATE DATABASE on the given connection, with an optional collation
    /// picked from the server's list.
    /// </summary>
    public class dlgCreateDatabaseConfirmation : Form
    {
        private IContainer components = null;
        private Button btnCancel;
        private Button btnOk;
        private TextBox txtNewDatabaseName;
        private Label lblDatabaseCreateWarning;
        private ComboBox comboCollations;
        private Label lblDatabaseName;
        private Label lblCollation;

        public dlgCreateDatabaseConfirmation(SSDBConnection objExistingDBConnection, string SQLPasswordNotSavedInDocument)
        {
            try
            {
                // Both values are stored before InitializeComponent, which wires the Load handler
                // that reads them later.
                _SQLPasswordNotSavedInDocument = SQLPasswordNotSavedInDocument;
                _objDBConnection = objExistingDBConnection;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured. Please see the log file for further infomation.");
            }
        }

        /// <summary>
        /// Held for the life of the dialog and passed, together with the password below, to both
        /// server calls: the collation query and the create command.
        /// </summary>
        private SSDBConnection _objDBConnection { get; set; }
        private string _SQLPasswordNotSavedInDocument { get; set; }

        #region " private Event Handler "

        private void dlgCreateDatabaseConfirmation_Load(object sender, EventArgs e)
        {
            try
            {
                // This sentinel text must match the comparisons in btnOk_Click, where it means no
                // COLLATE clause.
                comboCollations.Items.Add("- Use default");
                comboCollations.SelectedText = "- Use default";

                // The default entry is added before this call, so if the query throws, the combo
                // still holds that one entry and a warning is shown.
                var lstCollations = Metadata.GetServerCollations(_objDBConnection, _SQLPasswordNotSavedInDocument);

                for (int i = 0; i < lstCollations.Count; i++)
                {
                    int intAddedItemIndex = comboCollations.Items.Add(lstCollations[i]);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured. Please see the log file for further infomation.");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an empty name is rejected; a name of spaces reaches the server.
                if (txtNewDatabaseName.Text.Length == 0)
                {
                    AddinUtilities.ShowWarningMsg("You must enter a name for the new database.");
                    // The button's own result is Cancel, so this is set to report Retry to the
                    // caller instead.
                    DialogResult = DialogResult.Retry;
                    return;
                }

                string NewDatabaseName = txtNewDatabaseName.Text;
                // Text is read instead of SelectedItem because the combo keeps its default
                // DropDown style, so a collation can also be typed by hand.
                string NewDatabaseCollation = comboCollations.Text;

                // The collation is appended unquoted, so only letters, digits and underscores are
                // accepted; the default entry skips the check.
                if (NewDatabaseCollation != "- Use default" && !Regex.IsMatch(NewDatabaseCollation ?? string.Empty, @"^\w+$"))
                {
                    AddinUtilities.ShowWarningMsg("The selected collation is not valid.");
                    DialogResult = DialogResult.Retry;
                    return;
                }

                SSDbCommand objSQLCommand = new SSDbCommand(_objDBConnection, _SQLPasswordNotSavedInDocument);
                try
                {
                    // With a name Sales and collation Latin1_General_CI_AS the command becomes
                    // "CREATE DATABASE [Sales] COLLATE Latin1_General_CI_AS". With the default
                    // entry it ends at "[Sales] " with an empty clause.
                    string strCollate = (NewDatabaseCollation == "- Use default") ? string.Empty : "COLLATE " + NewDatabaseCollation;
                    // The name is bracket-quoted with each "]" doubled, so a]b becomes [a]]b] and
                    // stays one identifier.
                    string strCommandText = "CREATE DATABASE [" + NewDatabaseName.Replace("]", "]]") + "] " + strCollate;
                    objSQLCommand.CommandText = strCommandText;
                    int i = objSQLCommand.ExecuteNonQuery();
                }
                finally
                {
                    objSQLCommand.Close();
                }

                // OK is reported only after the command ran without throwing; on a SqlException
                // the result stays Cancel.
                DialogResult = DialogResult.OK;
            }
            catch (SqlException ex)
            {
                // Only the first server error is shown, though a SqlException can carry several.
                AddinUtilities.ShowWarningMsg("Unable to create Database due to the following error:" + Environment.NewLine + Environment.NewLine + "Error message:" + Environment.NewLine + ex.Errors[0].Message);
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("An error occured. Please see the log file for further infomation.");
            }
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of the designer collection of controls (including everything that exists on the form).
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// AcceptButton makes Enter run btnOk_Click and CancelButton makes Esc return Cancel. The
        /// Load handler is attached last, so the collations are fetched only when the form is
        /// shown.
        /// </summary>
        private void InitializeComponent()
        {
            btnCancel = new Button();
            btnOk = new Button();
            txtNewDatabaseName = new TextBox();
            lblDatabaseCreateWarning = new Label();
            comboCollations = new ComboBox();
            lblDatabaseName = new Label();
            lblCollation = new Label();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.Location = new Point(279, 308);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(101, 30);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.DialogResult = DialogResult.Cancel;
            btnOk.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnOk.Location = new Point(173, 308);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 2;
            btnOk.Text = "Ok";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // txtNewDatabaseName
            // 
            txtNewDatabaseName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtNewDatabaseName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtNewDatabaseName.ForeColor = Color.Black;
            txtNewDatabaseName.Location = new Point(126, 42);
            txtNewDatabaseName.Margin = new Padding(2, 2, 2, 2);
            txtNewDatabaseName.Name = "txtNewDatabaseName";
            txtNewDatabaseName.Size = new Size(253, 27);
            txtNewDatabaseName.TabIndex = 3;
            // 
            // lblDatabaseCreateWarning
            // 
            lblDatabaseCreateWarning.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lblDatabaseCreateWarning.AutoEllipsis = true;
            lblDatabaseCreateWarning.BackColor = Color.Transparent;
            lblDatabaseCreateWarning.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDatabaseCreateWarning.Location = new Point(24, 109);
            lblDatabaseCreateWarning.Name = "lblDatabaseCreateWarning";
            lblDatabaseCreateWarning.Size = new Size(355, 125);
            lblDatabaseCreateWarning.TabIndex = 4;
            lblDatabaseCreateWarning.Text = "Database may have a COLLATE setting specified when you create it.  Here, you may wish to specify the collation to use when you create the database.";
            // 
            // comboCollations
            // 
            comboCollations.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            comboCollations.AutoCompleteMode = AutoCompleteMode.Suggest;
            comboCollations.Font = new Font("Segoe UI", 12F);
            comboCollations.FormattingEnabled = true;
            comboCollations.Location = new Point(126, 75);
            comboCollations.Margin = new Padding(2, 2, 2, 2);
            comboCollations.Name = "comboCollations";
            comboCollations.Size = new Size(253, 28);
            comboCollations.TabIndex = 5;
            // 
            // lblDatabaseName
            // 
            lblDatabaseName.AutoSize = true;
            lblDatabaseName.Font = new Font("Segoe UI", 12F);
            lblDatabaseName.ForeColor = SystemColors.ControlText;
            lblDatabaseName.Location = new Point(16, 45);
            lblDatabaseName.Margin = new Padding(0);
            lblDatabaseName.Name = "lblDatabaseName";
            lblDatabaseName.Size = new Size(108, 20);
            lblDatabaseName.TabIndex = 6;
            lblDatabaseName.Text = "Database Name";
            // 
            // lblCollation
            // 
            lblCollation.AutoSize = true;
            lblCollation.Font = new Font("Segoe UI", 12F);
            lblCollation.ForeColor = SystemColors.ControlText;
            lblCollation.Location = new Point(89, 78);
            lblCollation.Margin = new Padding(0);
            lblCollation.Name = "lblCollation";
            lblCollation.Size = new Size(79, 20);
            lblCollation.TabIndex = 7;
            lblCollation.Text = "Collation:";
            // 
            // dlgCreateDatabaseConfirmation
            // 
            AcceptButton = btnOk;
            AutoScaleDimensions = new SizeF(8F, 19F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            CancelButton = btnCancel;
            ClientSize = new Size(395, 345);
            Controls.Add(lblCollation);
            Controls.Add(lblDatabaseName);
            Controls.Add(comboCollations);
            Controls.Add(txtNewDatabaseName);
            Controls.Add(lblDatabaseCreateWarning);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Name = "dlgCreateDatabaseConfirmation";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Create Database";
            Load += dlgCreateDatabaseConfirmation_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
