/*
 * Shows the change texts passed in, one per line, in a read-only scrolling box under a heading
 * that names the table. Apply (or Enter) closes it with DialogResult.Yes, and Cancel (or Escape)
 * closes it with No; the caller reads that result from ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel.GUI.TableCreator
{
    /// <summary>
    /// Modal dialog that lists the changes the table editor is about to make. Yes applies them,
    /// No leaves the table as it is.
    /// </summary>
    public class dlgEditChangesConfirmation : Form
    {
        private IContainer components = null;
        private Button btnNo;
        private Button btnYes;
        private Label lblTableName;
        private TextBox txtChanges;

        public dlgEditChangesConfirmation(List<string> lstAlterActionTexts, string strTableName)
        {
            InitializeComponent();
            lblTableName.Text = "The following changes will be made to table " + strTableName + ":";
            // Each list entry becomes one line, and word wrap is off, so a long statement scrolls
            // sideways instead of breaking.
            txtChanges.Lines = lstAlterActionTexts.ToArray();
        }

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
            this.lblTableName = new Label();
            this.txtChanges = new TextBox();
            this.btnYes = new Button();
            this.btnNo = new Button();
            this.SuspendLayout();
            // 
            // lblTableName
            // 
            this.lblTableName.AutoEllipsis = true;
            this.lblTableName.Location = new Point(12, 12);
            this.lblTableName.Name = "lblTableName";
            this.lblTableName.Size = new Size(460, 20);
            this.lblTableName.TabIndex = 0;
            // 
            // txtChanges
            // 
            this.txtChanges.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtChanges.BackColor = Color.White;
            this.txtChanges.Location = new Point(12, 36);
            this.txtChanges.Multiline = true;
            this.txtChanges.Name = "txtChanges";
            this.txtChanges.ReadOnly = true;
            this.txtChanges.ScrollBars = ScrollBars.Both;
            this.txtChanges.Size = new Size(460, 220);
            this.txtChanges.TabIndex = 1;
            this.txtChanges.WordWrap = false;
            // 
            // btnYes
            // 
            this.btnYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnYes.DialogResult = DialogResult.Yes;
            this.btnYes.Location = new Point(316, 266);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new Size(75, 23);
            this.btnYes.TabIndex = 2;
            this.btnYes.Text = "Apply";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // btnNo
            // 
            this.btnNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnNo.DialogResult = DialogResult.No;
            this.btnNo.Location = new Point(397, 266);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new Size(75, 23);
            this.btnNo.TabIndex = 3;
            this.btnNo.Text = "Cancel";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // dlgEditChangesConfirmation
            // 
            this.AcceptButton = this.btnYes;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnNo;
            this.ClientSize = new Size(484, 301);
            this.Controls.Add(this.lblTableName);
            this.Controls.Add(this.txtChanges);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.btnNo);
            this.MinimizeBox = false;
            this.Name = "dlgEditChangesConfirmation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Confirm Table Changes";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
