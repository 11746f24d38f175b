/*
 * Offers three radio choices and turns the checked one into an SSDesignerChanges value. The OK
 * click handler stores the choice in SelectedChange. The form then closes through the
 * DialogResult.OK that the designer gives btnOK. rbNewSheet starts checked, so a plain OK yields
 * NewSheet. After Cancel, SelectedChange keeps the enum's default value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// Asks what to do when another table is selected for a sheet whose design the user has
    /// changed. OK with SelectedChange, or Cancel to keep the current table.
    /// </summary>
    public class dlgSelectNewTableOverwriteConfirmation : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblQuestion;
        private RadioButton rbNewSheet;
        private RadioButton rbReUseSheetNewDesign;
        private RadioButton rbOverwriteDesign;
        private Button btnOK;
        private Button btnCancel;

        public dlgSelectNewTableOverwriteConfirmation()
        {
            InitializeComponent();
        }

        public SSDesignerChanges SelectedChange { get; private set; }

        #region Events
        /// <summary>
        /// This handler does not close the form. The OK button's designer DialogResult does that
        /// after the handler returns.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (rbNewSheet.Checked)
            {
                SelectedChange = SSDesignerChanges.NewSheet;
            }
            else if (rbReUseSheetNewDesign.Checked)
            {
                SelectedChange = SSDesignerChanges.ReUseSheetNewDesign;
            }
            else
            {
                // The three buttons share the form as their container, so they are mutually
                // exclusive and this branch means rbOverwriteDesign is checked.
                SelectedChange = SSDesignerChanges.OverwriteDesign;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.rbNewSheet = new RadioButton();
            this.rbReUseSheetNewDesign = new RadioButton();
            this.rbOverwriteDesign = new RadioButton();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new Size(410, 34);
            this.lblQuestion.Text = "The design of this sheet has been changed. What do you want to do with the selected table?";
            // 
            // rbNewSheet
            // 
            this.rbNewSheet.AutoSize = true;
            this.rbNewSheet.Checked = true;
            this.rbNewSheet.Location = new Point(15, 52);
            this.rbNewSheet.Name = "rbNewSheet";
            this.rbNewSheet.TabIndex = 0;
            this.rbNewSheet.TabStop = true;
            this.rbNewSheet.Text = "Add a new sheet for the selected table";
            // 
            // rbReUseSheetNewDesign
            // 
            this.rbReUseSheetNewDesign.AutoSize = true;
            this.rbReUseSheetNewDesign.Location = new Point(15, 77);
            this.rbReUseSheetNewDesign.Name = "rbReUseSheetNewDesign";
            this.rbReUseSheetNewDesign.TabIndex = 1;
            this.rbReUseSheetNewDesign.Text = "Use the selected table in this sheet and keep the column settings";
            // 
            // rbOverwriteDesign
            // 
            this.rbOverwriteDesign.AutoSize = true;
            this.rbOverwriteDesign.Location = new Point(15, 102);
            this.rbOverwriteDesign.Name = "rbOverwriteDesign";
            this.rbOverwriteDesign.TabIndex = 2;
            this.rbOverwriteDesign.Text = "Replace the design of this sheet with a new one";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(266, 136);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(347, 136);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgSelectNewTableOverwriteConfirmation
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(434, 173);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.rbNewSheet);
            this.Controls.Add(this.rbReUseSheetNewDesign);
            this.Controls.Add(this.rbOverwriteDesign);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgSelectNewTableOverwriteConfirmation";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Another table selected";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
