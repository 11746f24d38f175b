using System;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    public partial class PreviewRows 
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Member variables

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblNmbrOfRows = new System.Windows.Forms.Label();
            this.chkShowAll = new System.Windows.Forms.CheckBox();
            this.tbllayoutPreview = new System.Windows.Forms.TableLayoutPanel();
            this.tbllayoutPreview.SuspendLayout();
            this.SuspendLayout();

            // 
            // lblNmbrOfRows
            // 
            this.lblNmbrOfRows.AutoSize = true;
            this.lblNmbrOfRows.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblNmbrOfRows.Location = new System.Drawing.Point(3, 0);
            this.lblNmbrOfRows.Name = "lblNmbrOfRows";
            this.lblNmbrOfRows.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.lblNmbrOfRows.Size = new System.Drawing.Size(159, 25);
            this.lblNmbrOfRows.TabIndex = 4;
            this.lblNmbrOfRows.Text = "";
            // 
            // chkShowAll
            // 
            this.chkShowAll.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkShowAll.AutoSize = true;
            this.chkShowAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.chkShowAll.Location = new System.Drawing.Point(168, 3);
            this.chkShowAll.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.chkShowAll.Name = "chkShowAll";
            this.chkShowAll.Size = new System.Drawing.Size(97, 23);
            this.chkShowAll.TabIndex = 5;
            this.chkShowAll.Text = "Preview All";
            this.chkShowAll.UseVisualStyleBackColor = true;
            this.chkShowAll.Visible = false;
            this.chkShowAll.CheckedChanged += new System.EventHandler(this.chkShowAll_CheckedChanged);
            // 
            // tbllayoutPreview
            // 
            this.tbllayoutPreview.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tbllayoutPreview.BackColor = System.Drawing.Color.Transparent;
            this.tbllayoutPreview.ColumnCount = 2;
            this.tbllayoutPreview.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tbllayoutPreview.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tbllayoutPreview.Controls.Add(this.lblNmbrOfRows, 0, 0);
            this.tbllayoutPreview.Controls.Add(this.chkShowAll, 1, 0);
            this.tbllayoutPreview.Location = new System.Drawing.Point(45, 456);
            this.tbllayoutPreview.Margin = new System.Windows.Forms.Padding(3);
            this.tbllayoutPreview.Name = "tbllayoutPreview";
            this.tbllayoutPreview.RowCount = 1;
            this.tbllayoutPreview.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tbllayoutPreview.Size = new System.Drawing.Size(268, 33);
            this.tbllayoutPreview.TabIndex = 3;
            // 
            // PreviewRows
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbllayoutPreview);
            this.Margin = new System.Windows.Forms.Padding(3);
            this.Name = "PreviewRows";
            this.Size = new System.Drawing.Size(360, 500);
            this.tbllayoutPreview.ResumeLayout(false);
            this.tbllayoutPreview.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        // Create a delegate that invokes methods for the event.
        public delegate void OnPreviewRowsChangedEventHandler();

        // Define the event using the delegates
        public event OnPreviewRowsChangedEventHandler OnPreviewRowsChanged
        {
            add
            {
                // If any delegate method has not been registered
                // registering a new one.
                if (this._onPreviewRowsChanged != null)
                {
                    // There are delegate methods already registered. 
                    // Get the list of delegate methods that are already registered.
                    Delegate[] exisitingDelegateMethods = this._onPreviewRowsChanged.GetInvocationList();

                    // Check existing list of methods to check that
                    // a delegate method might not be added twice.
                    // See: http://msdn.microsoft.com/en-us/library/system.delegate.aspx
                    if (!exisitingDelegateMethods.Contains(value))
                    {
                        //Register a new delegate method that will be notified when 
                        //the preview rows setting changes. 
                        this._onPreviewRowsChanged += value;
                    }
                }
                else
                {
                    //Register a new delegate method that will be notified when 
                    //the preview rows setting changes. 
                    this._onPreviewRowsChanged += value;
                }
            }
            remove
            {
                //Remove the registered delegate method.
                this._onPreviewRowsChanged -= value;
            }
        }

        private PreviewRows.OnPreviewRowsChangedEventHandler _onPreviewRowsChanged;

        // This member variable flag is used to skip the 
        // chkShowAll_CheckedChanged handler
        // when UpdatePreviewRowsAndShowAllChk(..) changed the checkbox.
        public bool _bIsCheckBoxUpdatedFromCode { get; set; }

        #endregion
        private System.Windows.Forms.Label lblNmbrOfRows;
        private System.Windows.Forms.CheckBox chkShowAll;
        private System.Windows.Forms.TableLayoutPanel tbllayoutPreview;
        #region Member functions

        public PreviewRows()
        {
            //'Set flag so that event related method of attached delegate
            //'for event '_onPreviewRowsChanged' gets executed first time.
            _bIsCheckBoxUpdatedFromCode = false;

            InitializeComponent();
        }

        public bool ShowAllRows
        {
            get
            {
                return this.chkShowAll.Checked;
            }
        }

        public void UpdatePreviewRowsAndShowAllChk(int iNumberOfRows, int iPreviewLimit)
        {
            try
            {
                //'Make sure that when we updated the visibility of checkbox that does
                //'not cause executing of '_onPreviewRowsChanged'
                _bIsCheckBoxUpdatedFromCode = true;

                if (iPreviewLimit > 0 && iNumberOfRows > iPreviewLimit)
                {
                    this.lblNmbrOfRows.Text = "{ " + iPreviewLimit + " }" + " of " + "{ " +
                                              iNumberOfRows.ToString("#,###").TrimStart('0'.ToString().ToCharArray()) 
                                              + " }" + " Records";
                }
                else if (iNumberOfRows > 0)
                {
                    this.lblNmbrOfRows.Text = iNumberOfRows.ToString("#,###").TrimStart('0'.ToString().ToCharArray()) +
                                              " Records";
                }
                else
                {
                    this.lblNmbrOfRows.Text = "";
                }

                if (iNumberOfRows > iPreviewLimit)
                {
                    this.chkShowAll.Visible = true;
                }
                else
                {
                    this.chkShowAll.Visible = false;
                }

                if (iPreviewLimit == 0)
                {
                    this.chkShowAll.Checked = true;
                }
                else
                {
                    this.chkShowAll.Checked = false;
                }

                this.lblNmbrOfRows.Refresh();

                _bIsCheckBoxUpdatedFromCode = false;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Data preview could not be executed. Please, try again!");
            }
        }

        private void chkShowAll_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (_bIsCheckBoxUpdatedFromCode)
                {
                    return;
                }

                // Calling delegate method.
                _onPreviewRowsChanged();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Preview could not be changed. Please, try again!");
            }
        }

        #endregion
    }
}
