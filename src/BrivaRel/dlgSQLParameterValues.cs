/*
 * A form that collects values for named parameters. On Load it builds a two-column Name/Value
 * table from the keys of the first dictionary, skipping "TemplateEditor", and prefills each value
 * from the second dictionary when that dictionary has the key, otherwise with an empty string. OK
 * copies every grid value back into the first dictionary and returns DialogResult.OK. Cancel
 * closes without writing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace BrivaRel
{
    public class dlgSQLParameterValues : Form
    {
        private IContainer components;
        private Button btnCancel;
        private Button btnOk;
        private DataGridView gridParameterVaules;

        Dictionary<string, string> _lstExistingParameterValues { get; set; }
        Dictionary<string, string> _lstNewParameterValues { get; set; }
        public Dictionary<string, string> lstParameters
        {
            get { return _lstNewParameterValues; }
        }

        public dlgSQLParameterValues( Dictionary<string, string> lstParameters, Dictionary<string, string> lstExistingParameterValues )
        {
            // The caller's dictionary is kept as the same instance, so values written on OK show
            // up in the caller's object and in lstParameters.
            _lstNewParameterValues = lstParameters;
            _lstExistingParameterValues = lstExistingParameterValues;
            InitializeComponent();
        }





        private void dlgImportSQLParameterValues_Load( object sender, EventArgs e )
        {
            bool setFocusInGrid = false;

            DataTable dt = new DataTable();
            var column = dt.Columns.Add("Name");
            dt.Columns.Add("Value");


            foreach (string key in _lstNewParameterValues.Keys )
            {
                // Keys named "TemplateEditor" get no row, so OK leaves their entries unchanged.
                if (key != "TemplateEditor")
                {
                    string ParamValueFromTemplate = "";
                    if (_lstExistingParameterValues.ContainsKey(key))
                    {
                        ParamValueFromTemplate = _lstExistingParameterValues[key];

                    }

                    var row = dt.Rows.Add(key, ParamValueFromTemplate);
                }
            }

            gridParameterVaules.DataSource = dt;
            gridParameterVaules.AutoResizeColumns( DataGridViewAutoSizeColumnsMode.AllCells );

            // Only the Value column stays editable, so the Name cell can serve as the lookup key
            // on OK.
            gridParameterVaules.Columns["Name"].ReadOnly = true;
            // Set as current cell
            if (gridParameterVaules.Rows.Count > 0)
            {
                // Starts the caret on the first row's Value cell so the user can type straight
                // away.
                gridParameterVaules.CurrentCell = gridParameterVaules.Rows[0].Cells[ "Value" ];
            }
            // setFocusInGrid is set false above, so the grid takes focus.
            if (setFocusInGrid)
            {
                btnOk.Select();
            }
            else
            {
                gridParameterVaules.Select();
            }

        }

        private void btnOk_Click( object sender, EventArgs e )
        {
            foreach (DataGridViewRow row in gridParameterVaules.Rows)
            {
                string key = row.Cells["Name"].Value.ToString();
                // Overwrites the existing entry for each listed key. The dictionary gains no new
                // keys because every row came from its keys.
                _lstNewParameterValues[key] = row.Cells["Value"].Value.ToString();

            }

            // The Cancel button is the form's CancelButton with DialogResult.Cancel, so Esc or
            // Cancel returns Cancel and OK is the only path to DialogResult.OK.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click( object sender, EventArgs e )
        {
            Close();
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            btnCancel = new Button();
            btnOk = new Button();
            gridParameterVaules = new DataGridView();
            ((ISupportInitialize)gridParameterVaules).BeginInit();
            this.SuspendLayout();
            // btnCancel
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point( 297, 226 );
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size( 75, 23 );
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler( btnCancel_Click );
            // btnOk
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Location = new Point( 216, 226 );
            btnOk.Name = "btnOk";
            btnOk.Size = new Size( 75, 23 );
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler( btnOk_Click );
            // gridParameterVaules
            gridParameterVaules.AllowUserToAddRows = false;
            gridParameterVaules.AllowUserToDeleteRows = false;
            gridParameterVaules.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridParameterVaules.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridParameterVaules.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            gridParameterVaules.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridParameterVaules.Location = new Point( 12, 12 );
            gridParameterVaules.Name = "gridParameterVaules";
            gridParameterVaules.RowHeadersVisible = false;
            gridParameterVaules.Size = new Size( 360, 200 );
            gridParameterVaules.TabIndex = 0;
            // dlgSQLParameterValues
            this.AutoScaleDimensions = new SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            this.ClientSize = new Size( 384, 261 );
            this.Controls.Add( gridParameterVaules );
            this.Controls.Add( btnCancel );
            this.Controls.Add( btnOk );
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "dlgSQLParameterValues";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            this.Text = "Parameter Values";
            TopMost = true;
            Load += new EventHandler( dlgImportSQLParameterValues_Load );
            ((ISupportInitialize)gridParameterVaules).EndInit();
            this.ResumeLayout( false );
        }
    }
}
