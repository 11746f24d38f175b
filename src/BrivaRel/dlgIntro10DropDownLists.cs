/*
 * Builds a fixed-size intro dialog with two resource images and three text labels stacked in one
 * column above a centered OK button. The labels and the caption start empty. The dialog closes
 * through the OK button, Escape, a click on the bare form, a key press the form handles, or
 * CloseDialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    public class dlgIntro10DropDownLists : Form
    {
        private IContainer components;
        private Button btnOK;
        private Label label2;
        private PictureBox pictureBox2;
        private TableLayoutPanel tbllayOkButton;
        private TableLayoutPanel tbllayoutHeader;
        private Label label1;
        private Label label3;
        private PictureBox pictureBox1;

        public dlgIntro10DropDownLists()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler is empty, but InitializeComponent still wires it to the Load event.
        /// </summary>
        private void dlgIntro_Load(object sender, EventArgs e)
        {
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void dlgIntro1_MouseClick(object sender, MouseEventArgs e)
        {
            // Only clicks on the form's bare surface arrive here; clicks on the pictures, labels
            // or panels go to those controls.
            Close();
        }

        /// <summary>
        /// Closes on any character key the form itself receives.
        /// </summary>
        private void dlgIntro1_KeyPress(object sender, KeyPressEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closes the dialog from outside, e.g. when the intro is hidden.
        /// </summary>
        public void CloseDialog()
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call runs even when components is null, so the child controls the form
            // holds are still disposed.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Escape clicks btnOK through CancelButton, so that route also ends the dialog with
        /// DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(dlgIntro10DropDownLists));
            btnOK = new Button();
            label2 = new Label();
            tbllayOkButton = new TableLayoutPanel();
            tbllayoutHeader = new TableLayoutPanel();
            pictureBox1 = new PictureBox();
            pictureBox2 = new PictureBox();
            label3 = new Label();
            label1 = new Label();
            tbllayOkButton.SuspendLayout();
            tbllayoutHeader.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            ((ISupportInitialize)pictureBox2).BeginInit();
            SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.None;
            btnOK.BackColor = Color.SkyBlue;
            btnOK.Cursor = Cursors.Hand;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.FlatStyle = FlatStyle.Flat;
            btnOK.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            btnOK.ForeColor = Color.White;
            btnOK.Location = new Point(245, 3);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(100, 34);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // label2
            // 
            label2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label2.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.ForeColor = Color.FromArgb(64, 64, 64);
            label2.Location = new Point(3, 300);
            label2.Margin = new Padding(3, 0, 3, 0);
            label2.Name = "label2";
            label2.Padding = new Padding(10, 5, 10, 5);
            label2.Size = new Size(584, 60);
            label2.TabIndex = 3;
            label2.Text = "";
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tbllayOkButton
            // 
            tbllayOkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbllayOkButton.ColumnCount = 3;
            tbllayOkButton.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tbllayOkButton.ColumnStyles.Add(new ColumnStyle());
            tbllayOkButton.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tbllayOkButton.Controls.Add(btnOK, 1, 0);
            tbllayOkButton.Location = new Point(12, 520);
            tbllayOkButton.Name = "tbllayOkButton";
            tbllayOkButton.RowCount = 1;
            tbllayOkButton.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tbllayOkButton.Size = new Size(590, 40);
            tbllayOkButton.TabIndex = 1;
            // 
            // tbllayoutHeader
            // 
            tbllayoutHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbllayoutHeader.AutoSize = true;
            tbllayoutHeader.ColumnCount = 1;
            tbllayoutHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tbllayoutHeader.Controls.Add(pictureBox1, 0, 0);
            tbllayoutHeader.Controls.Add(pictureBox2, 0, 1);
            tbllayoutHeader.Controls.Add(label3, 0, 2);
            tbllayoutHeader.Controls.Add(label2, 0, 3);
            tbllayoutHeader.Controls.Add(label1, 0, 4);
            tbllayoutHeader.Location = new Point(12, 12);
            tbllayoutHeader.Name = "tbllayoutHeader";
            tbllayoutHeader.RowCount = 5;
            tbllayoutHeader.RowStyles.Add(new RowStyle());
            tbllayoutHeader.RowStyles.Add(new RowStyle());
            tbllayoutHeader.RowStyles.Add(new RowStyle());
            tbllayoutHeader.RowStyles.Add(new RowStyle());
            tbllayoutHeader.RowStyles.Add(new RowStyle());
            tbllayoutHeader.Size = new Size(590, 490);
            tbllayoutHeader.TabIndex = 2;
            // 
            // pictureBox1
            // 
            pictureBox1.Anchor = AnchorStyles.None;
            pictureBox1.Cursor = Cursors.Default;
            pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new Point(195, 3);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(200, 60);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            pictureBox2.Anchor = AnchorStyles.None;
            pictureBox2.Cursor = Cursors.Default;
            pictureBox2.Image = (Image)resources.GetObject("pictureBox2.Image");
            pictureBox2.Location = new Point(45, 69);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(500, 180);
            pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox2.TabIndex = 1;
            pictureBox2.TabStop = false;
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label3.Font = new Font("Segoe UI", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label3.ForeColor = Color.FromArgb(64, 64, 64);
            label3.Location = new Point(3, 255);
            label3.Margin = new Padding(3, 3, 3, 3);
            label3.Name = "label3";
            label3.Size = new Size(584, 40);
            label3.TabIndex = 2;
            label3.Text = "";
            label3.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label1.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.ForeColor = Color.FromArgb(64, 64, 64);
            label1.Location = new Point(3, 365);
            label1.Margin = new Padding(3, 0, 3, 0);
            label1.Name = "label1";
            label1.Padding = new Padding(10, 5, 10, 5);
            label1.Size = new Size(584, 120);
            label1.TabIndex = 4;
            label1.Text = "";
            label1.TextAlign = ContentAlignment.TopLeft;
            // 
            // dlgIntro10DropDownLists
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            CancelButton = btnOK;
            ClientSize = new Size(614, 572);
            Controls.Add(tbllayoutHeader);
            Controls.Add(tbllayOkButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgIntro10DropDownLists";
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "";
            Load += new EventHandler(dlgIntro_Load);
            KeyPress += new KeyPressEventHandler(dlgIntro1_KeyPress);
            MouseClick += new MouseEventHandler(dlgIntro1_MouseClick);
            tbllayOkButton.ResumeLayout(false);
            tbllayoutHeader.ResumeLayout(false);
            ((ISupportInitialize)pictureBox1).EndInit();
            ((ISupportInitialize)pictureBox2).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }

}
