// Stand-in for the spreadsheet host's window, which can't be had here: the ribbon tabs as rows of buttons
// (from the add-in's RibbonBase controls), the custom task panes docked beside the sheet, the active sheet as an
// editable grid with sheet tabs, a status bar, File: New, Open, Save, Save As, Close, Edit: Delete Sheet Rows and
// Insert: Table. Typing in a cell, deleting rows, selecting and switching sheets raise the host's events through the
// object model.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using XlApp = Microsoft.Office.Interop.Excel.Application;
using WinApp = System.Windows.Forms.Application;
using XlRange = Microsoft.Office.Interop.Excel.Range;

namespace Microsoft.Office.HostWindow
{
    /// <summary>
    /// Mirrors the workbook model in a form. Model and ribbon changes only queue a rebuild through
    /// BeginInvoke, and a flag per kind keeps at most one rebuild waiting. The rebuild reads the
    /// active workbook back into the grid, sheet tabs, task panes and status bar. User actions go
    /// the other way, into the model, through Guard, so an exception from a command or add-in
    /// callback shows a message and the window stays open. Queued rebuilds are skipped until the
    /// handle exists; Load then builds the ribbon and refreshes everything once.
    /// </summary>
    public class HostForm : Form
    {
        private const string FileFilter = "Stand-in workbooks (*.xml;*.xlsx;*.xlsm)|*.xml;*.xlsx;*.xlsm|All files (*.*)|*.*";
        private readonly XlApp _app;
        private readonly RibbonFactory _ribbons;
        private readonly CustomTaskPaneCollection _panes;
        private readonly TabControl _ribbonTabs = new TabControl { Dock = DockStyle.Top, Height = 112 };
        private readonly Panel _middle = new Panel { Dock = DockStyle.Fill };
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            SelectionMode = DataGridViewSelectionMode.CellSelect, RowHeadersWidth = 56, ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2, BackgroundColor = Color.White
        };
        private readonly ToolStrip _sheetTabs = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
        private readonly StatusStrip _status = new StatusStrip();
        private readonly ToolStripStatusLabel _statusText = new ToolStripStatusLabel("Ready");
        private readonly ToolStripMenuItem _windowMenu = new ToolStripMenuItem("&Window");
        /// <summary>
        /// The formula bar is read-only, so cells can be edited only in the grid, unlike the host,
        /// whose formula bar takes input.
        /// </summary>
        private readonly TextBox _formulaBar = new TextBox { Dock = DockStyle.Top, ReadOnly = true };
        private bool _refreshing, _refreshQueued, _ribbonQueued, _panesQueued;
        private Worksheet _shownSheet;
        private string _selectedRibbonTab;

        public HostForm(XlApp app, Microsoft.Office.Tools.Excel.ApplicationFactory factory)
        {
            _app = app;
            _ribbons = factory.GetRibbonFactory();
            _panes = factory.TaskPanes;
            Text = "Spreadsheet host (stand-in)";
            Width = 1200; Height = 800;

            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&New", null, (s, e) => Guard(() => _app.Workbooks.Add()));
            file.DropDownItems.Add("&Open...", null, (s, e) => Guard(OpenFile));
            file.DropDownItems.Add("&Save", null, (s, e) => Guard(() => _app.ActiveWorkbook?.Save()));
            file.DropDownItems.Add("Save &As...", null, (s, e) => Guard(SaveAs));
            file.DropDownItems.Add("&Close", null, (s, e) => Guard(() => _app.ActiveWorkbook?.Close()));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            var edit = new ToolStripMenuItem("&Edit");
            edit.DropDownItems.Add("&Delete Sheet Rows", null, (s, e) => Guard(DeleteRows));
            var insert = new ToolStripMenuItem("&Insert");
            insert.DropDownItems.Add("&Table", null, (s, e) => Guard(InsertTable));
            _windowMenu.DropDownOpening += (s, e) => FillWindowMenu();
            _windowMenu.DropDownItems.Add("(none)");
            menu.Items.Add(file); menu.Items.Add(edit); menu.Items.Add(insert); menu.Items.Add(_windowMenu);
            MainMenuStrip = menu;

            _status.Items.Add(_statusText);
            _middle.Controls.Add(_grid);
            Controls.Add(_middle);
            Controls.Add(_formulaBar);
            Controls.Add(_sheetTabs);
            Controls.Add(_ribbonTabs);
            Controls.Add(menu);
            Controls.Add(_status);

            _grid.CellBeginEdit += Grid_CellBeginEdit;
            _grid.CellEndEdit += Grid_CellEndEdit;
            _grid.SelectionChanged += Grid_SelectionChanged;
            _grid.RowPostPaint += (s, e) => TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), _grid.Font,
                new System.Drawing.Rectangle(e.RowBounds.Left, e.RowBounds.Top, _grid.RowHeadersWidth - 4, e.RowBounds.Height), Color.Black,
                TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            _grid.KeyDown += Grid_KeyDown;
            _grid.MouseDown += (s, e) => { if (!_grid.ContainsFocus) _grid.Focus(); };
            EnabledChanged += (s, e) => { if (Enabled && IsHandleCreated) BeginInvoke((Action)(() => _grid.Focus())); };
            _ribbonTabs.SelectedIndexChanged += (s, e) => _selectedRibbonTab = _ribbonTabs.SelectedTab?.Name;

            _app.ContentChanged += ws => QueueRefresh();
            _app.StatusChanged += () => { if (IsHandleCreated) BeginInvoke((Action)UpdateStatus); };
            _app.AskSaveAsFileName = wb => AskFileName(wb.Name);
            _app.IsEditingCell = () => _grid.IsCurrentCellInEditMode;
            _app.AskSaveChanges = wb =>
            {
                var r = MessageBox.Show(this, $"Do you want to save the changes you made to '{wb.Name}'?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                return r == DialogResult.Cancel ? (bool?)null : r == DialogResult.Yes;
            };
            _app.Schedule = (delay, call) =>
            {
                var t = new Timer { Interval = Math.Max(1, (int)Math.Min(int.MaxValue, delay.TotalMilliseconds)) };
                t.Tick += (s, e) => { t.Stop(); t.Dispose(); Guard(call); };
                t.Start();
            };
            _ribbons.Changed += (s, e) => QueueRibbon();
            _ribbons.TabActivated += ActivateRibbonTab;
            _panes.Changed += (s, e) => { if (!InvokeRequired && _panes.Any(p => p.Visible && !p.Control.Created)) LayoutPanes(); else QueuePanes(); };

            HandleCreated += (s, e) => { _app.Hwnd = Handle.ToInt32(); _app.UiThread = this; };
            Load += (s, e) => { BuildRibbon(); RefreshAll(); };
            FormClosing += HostForm_FormClosing;
        }

        /// <summary>Runs a user action; an error is shown as the host shows a failing command, and the window goes on.</summary>
        private void Guard(Action a)
        {
            try { a(); }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                Console.Error.WriteLine(ex);
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // ---------------- file ----------------
        private void OpenFile()
        {
            using (var dlg = new OpenFileDialog { Filter = FileFilter })
                if (dlg.ShowDialog(this) == DialogResult.OK) _app.Workbooks.Open(dlg.FileName);
        }

        private void SaveAs()
        {
            var wb = _app.ActiveWorkbook;
            if (wb == null) return;
            var f = AskFileName(wb.Name);
            if (f != null) wb.SaveAs(f);
        }

        private string AskFileName(string name)
        {
            using (var dlg = new SaveFileDialog { Filter = FileFilter, FileName = name.Contains('.') ? name : name + ".xml" })
                return dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
        }

        private void FillWindowMenu()
        {
            _windowMenu.DropDownItems.Clear();
            foreach (Workbook wb in _app.Workbooks)
            {
                var item = new ToolStripMenuItem(wb.Name) { Checked = wb == _app.ActiveWorkbook };
                var w = wb;
                item.Click += (s, e) => Guard(w.Activate);
                _windowMenu.DropDownItems.Add(item);
            }
            if (_windowMenu.DropDownItems.Count == 0) _windowMenu.DropDownItems.Add("(none)");
        }

        private void HostForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (Workbook wb in _app.Workbooks)
            {
                try { wb.Close(); } catch (Exception ex) { Console.Error.WriteLine(ex); }
                // Closing each workbook may prompt the user to save. If a workbook is still open
                // afterwards, for example because the user chose Cancel, the form stays open.
                if (_app.Workbooks.Count > 0 && _app.Workbooks.Cast<Workbook>().Contains(wb)) { e.Cancel = true; return; }
            }
        }

        // ---------------- status ----------------
        private void UpdateStatus()
        {
            object sb = _app.StatusBar;
            _statusText.Text = sb is string s ? s : "Ready";
            UseWaitCursor = _app.Cursor == XlMousePointer.xlWait;
        }

        // ---------------- ribbon ----------------
        private void QueueRibbon()
        {
            if (_ribbonQueued || !IsHandleCreated) return;
            _ribbonQueued = true;
            BeginInvoke((Action)(() => { _ribbonQueued = false; BuildRibbon(); }));
        }

        private void BuildRibbon()
        {
            string keep = _selectedRibbonTab;
            _ribbonTabs.SuspendLayout();
            _ribbonTabs.TabPages.Clear();
            foreach (var ribbon in _ribbons.LoadedRibbons)
                foreach (var tab in ribbon.Tabs.Where(t => t.Visible))
                {
                    var page = new TabPage(tab.Label ?? tab.Name ?? "Add-in") { Name = tab.Name ?? tab.Label };
                    var row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
                    foreach (var group in tab.Groups.Where(g => g.Visible))
                    {
                        var box = new GroupBox { Text = group.Label ?? "", Height = 78, Enabled = group.Enabled };
                        var inner = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Padding = new Padding(0), Location = new System.Drawing.Point(4, 16) };
                        foreach (var c in group.Items.Where(x => x.Visible)) inner.Controls.Add(MakeControl(c));
                        box.Controls.Add(inner);
                        box.Width = inner.PreferredSize.Width + 10;
                        row.Controls.Add(box);
                    }
                    page.Controls.Add(row);
                    _ribbonTabs.TabPages.Add(page);
                }
            // The host's own tabs, such as Home, Insert and Data, are never built here. Only
            // add-in tabs appear, plus an empty Home page when there are none.
            if (_ribbonTabs.TabPages.Count == 0) _ribbonTabs.TabPages.Add(new TabPage("Home"));
            var sel = _ribbonTabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Name == keep);
            if (sel != null) _ribbonTabs.SelectedTab = sel;
            _ribbonTabs.ResumeLayout();
        }

        private readonly ToolTip _tips = new ToolTip();

        private System.Windows.Forms.Control MakeControl(RibbonControl c)
        {
            if (c is RibbonSeparator) return new Label { Width = 2, Height = 48, BorderStyle = BorderStyle.Fixed3D, Margin = new Padding(4, 2, 4, 2) };
            var b = new Button { Text = c.Label ?? c.Name, AutoSize = true, Enabled = c.Enabled, Height = 48, FlatStyle = FlatStyle.Flat, Name = c.Name };
            b.FlatAppearance.BorderColor = Color.Silver;
            if (c is RibbonImageControl ic && ic.ShowImage && ic.Image != null)
            {
                b.Image = new Bitmap(ic.Image, new Size(16, 16));
                b.TextImageRelation = TextImageRelation.ImageAboveText;
                if (!ic.ShowLabel) b.Text = "";
            }
            if (!string.IsNullOrEmpty(c.ScreenTip)) _tips.SetToolTip(b, c.ScreenTip + (string.IsNullOrEmpty(c.SuperTip) ? "" : "\n" + c.SuperTip));
            // Only toggle buttons, buttons, split buttons and menus get an action. Any other
            // ribbon control, such as a check box, drop-down, gallery or edit box, becomes a
            // button with no click handler, unlike Office, which renders and runs each of these.
            switch (c)
            {
                case RibbonToggleButton t:
                    if (t.Checked) { b.BackColor = Color.LightSkyBlue; b.FlatAppearance.BorderColor = Color.SteelBlue; }
                    b.AccessibleDescription = t.Checked ? "checked" : "unchecked";
                    b.Click += (s, e) => Guard(t.PerformClick);
                    break;
                case RibbonButton rb:
                    b.Click += (s, e) => Guard(rb.PerformClick);
                    break;
                case RibbonSplitButton sb:
                    b.Text += " \u25BE";
                    b.Click += (s, e) => Guard(sb.PerformClick);
                    // The split button's menu opens on a right-click anywhere on the button. In
                    // Office, the arrow part opens it and a left-click runs the button.
                    b.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowMenu(b, sb.Items); };
                    break;
                case RibbonMenu m:
                    b.Text += " \u25BE";
                    b.Click += (s, e) => ShowMenu(b, m.Items);
                    break;
            }
            return b;
        }

        private void ShowMenu(System.Windows.Forms.Control anchor, IEnumerable<RibbonControl> items)
        {
            var menu = new ContextMenuStrip();
            FillMenu(menu.Items, items);
            menu.Show(anchor, new System.Drawing.Point(0, anchor.Height));
        }

        private void FillMenu(ToolStripItemCollection target, IEnumerable<RibbonControl> items)
        {
            foreach (var c in items.Where(x => x.Visible))
            {
                if (c is RibbonSeparator) { target.Add(new ToolStripSeparator()); continue; }
                var item = new ToolStripMenuItem(c.Label ?? c.Name) { Enabled = c.Enabled, ToolTipText = c.ScreenTip, Name = c.Name };
                if (c is RibbonImageControl ic && ic.ShowImage && ic.Image != null) item.Image = ic.Image;
                switch (c)
                {
                    case RibbonToggleButton t: item.Checked = t.Checked; item.Click += (s, e) => Guard(t.PerformClick); break;
                    case RibbonButton rb: item.Click += (s, e) => Guard(rb.PerformClick); break;
                    case RibbonSplitButton sb: item.Click += (s, e) => Guard(sb.PerformClick); FillMenu(item.DropDownItems, sb.Items); break;
                    case RibbonMenu m: FillMenu(item.DropDownItems, m.Items); break;
                }
                target.Add(item);
            }
        }

        private void ActivateRibbonTab(string id)
        {
            foreach (var ribbon in _ribbons.LoadedRibbons)
                foreach (var tab in ribbon.Tabs)
                    if (tab.Name == id || tab.ControlId.OfficeId == id || tab.Label == id)
                        _selectedRibbonTab = tab.Name ?? tab.Label;
            var page = _ribbonTabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Name == _selectedRibbonTab);
            if (page != null) _ribbonTabs.SelectedTab = page;
        }

        // ---------------- task panes ----------------
        private void QueuePanes()
        {
            if (_panesQueued || !IsHandleCreated) return;
            _panesQueued = true;
            BeginInvoke((Action)(() => { _panesQueued = false; LayoutPanes(); }));
        }

        private Window _panesWindow;

        private void LayoutPanes()
        {
            _panesWindow = _app.ActiveWindow;
            _middle.SuspendLayout();
            foreach (var c in _middle.Controls.Cast<System.Windows.Forms.Control>().Where(c => c != _grid).ToList())
            {
                foreach (var inner in c.Controls.Cast<System.Windows.Forms.Control>().ToList())
                    if (inner is UserControl) c.Controls.Remove(inner);
                _middle.Controls.Remove(c);
                c.Dispose();
            }
            var window = _app.ActiveWindow;
            foreach (var pane in _panes.Where(p => p.Visible && (p.Window == null || p.Window == window)))
            {
                // Only left and right docking are shown. A pane set to top, bottom or floating is
                // docked right here, unlike Office, which places such panes at the top, at the
                // bottom or in their own window.
                var dock = pane.DockPosition == MsoCTPDockPosition.msoCTPDockPositionLeft ? DockStyle.Left : DockStyle.Right;
                var holder = new Panel { Dock = dock, Width = Math.Max(80, pane.Width), BorderStyle = BorderStyle.FixedSingle };
                var title = new Panel { Dock = DockStyle.Top, Height = 22, BackColor = Color.Gainsboro };
                var close = new Button { Text = "\u00D7", Dock = DockStyle.Right, Width = 22, FlatStyle = FlatStyle.Flat };
                var p = pane;
                close.Click += (s, e) => Guard(() => p.Visible = false);
                title.Controls.Add(new Label { Text = pane.Title, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
                title.Controls.Add(close);
                pane.Control.Dock = DockStyle.Fill;
                holder.Controls.Add(pane.Control);
                holder.Controls.Add(title);
                var splitter = new Splitter { Dock = dock, Width = 4 };
                splitter.SplitterMoved += (s, e) => { if (p.Width != holder.Width) p.Width = holder.Width; };
                _middle.Controls.Add(splitter);
                _middle.Controls.Add(holder);
            }
            _middle.ResumeLayout();
        }

        // ---------------- sheet ----------------
        private void QueueRefresh()
        {
            if (_refreshQueued || !IsHandleCreated) return;
            _refreshQueued = true;
            BeginInvoke((Action)(() =>
            {
                _refreshQueued = false;
                // code on another thread may be changing the cells: try again a moment later
                try { RefreshAll(); }
                catch (InvalidOperationException) { var t = new Timer { Interval = 200 }; t.Tick += (s, e) => { t.Dispose(); QueueRefresh(); }; t.Start(); }
            }));
        }

        private void RefreshAll()
        {
            var wb = _app.ActiveWorkbook;
            Text = (wb == null ? "" : wb.Name + (wb.Saved ? "" : " *") + " - ") + "Spreadsheet host (stand-in)";
            RefreshTabs(wb);
            RefreshGrid(wb?.ActiveSheetObj);
            if (_app.ActiveWindow != _panesWindow) LayoutPanes();
            UpdateStatus();
        }

        private void RefreshTabs(Workbook wb)
        {
            _sheetTabs.Items.Clear();
            if (wb == null) return;
            foreach (var ws in wb.SheetList.Where(s => s.Visible == XlSheetVisibility.xlSheetVisible))
            {
                var b = new ToolStripButton(ws.Name) { Checked = ws == wb.ActiveSheetObj, CheckOnClick = false, Name = ws.Name };
                var w = ws;
                b.Click += (s, e) => Guard(() => { CommitEdit(); w.Activate(); });
                _sheetTabs.Items.Add(b);
            }
        }

        private void RefreshGrid(Worksheet ws)
        {
            _refreshing = true;
            try
            {
                _shownSheet = ws;
                if (ws == null) { _grid.Rows.Clear(); _grid.Columns.Clear(); return; }
                var used = ws.CellMap.Where(kv => !kv.Value.IsEmpty).Select(kv => kv.Key).ToList();
                int maxRow = used.Count == 0 ? 0 : used.Max(k => (int)(k >> 16));
                int maxCol = used.Count == 0 ? 0 : used.Max(k => (int)(k & 0xFFFF));
                var sel = ws.Selection?.A;
                int rows = Math.Max(Math.Max(maxRow + 30, 60), (sel?.R2 ?? 0) + 5);
                int cols = Math.Max(Math.Max(maxCol + 5, 20), (sel?.C2 ?? 0) + 2);
                // The grid is capped at 20000 rows and 500 columns, so cells beyond the cap are
                // neither shown nor selectable. The host's sheet reaches 1,048,576 rows and 16,384
                // columns.
                rows = Math.Min(rows, 20000); cols = Math.Min(cols, 500);
                if (_grid.ColumnCount != cols)
                {
                    _grid.Columns.Clear();
                    for (int c = 1; c <= cols; c++)
                        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Worksheet.ColumnLetters(c), Width = 80, SortMode = DataGridViewColumnSortMode.NotSortable });
                }
                if (_grid.RowCount != rows) { _grid.Rows.Clear(); _grid.Rows.Add(rows); }
                bool protect = ws.ProtectContents;
                for (int r = 0; r < rows; r++)
                {
                    var row = _grid.Rows[r];
                    for (int c = 0; c < cols; c++)
                    {
                        var gc = row.Cells[c];
                        var cell = ws.Look(r + 1, c + 1);
                        gc.Value = cell.IsEmpty ? "" : ws.GetText(r + 1, c + 1);
                        gc.ReadOnly = protect && cell.Locked;
                        var st = gc.Style;
                        st.BackColor = cell?.InteriorColor != null ? ColorTranslator.FromOle(cell.InteriorColor.Value) : Color.Empty;
                        st.ForeColor = cell?.FontColor != null ? ColorTranslator.FromOle(cell.FontColor.Value) : Color.Empty;
                        st.Alignment = cell?.Value is double || cell?.Value is bool ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
                        st.WrapMode = cell?.WrapText == true ? DataGridViewTriState.True : DataGridViewTriState.NotSet;
                        if (cell?.FontBold == true && st.Font == null) st.Font = new System.Drawing.Font(_grid.Font, FontStyle.Bold);
                        else if (cell?.FontBold != true && st.Font != null) st.Font = null;
                    }
                }
                // Gridlines are read from the workbook's first window only, not from the window
                // that is showing the sheet.
                _grid.GridColor = ws.Workbook.Windows[1].DisplayGridlines ? Color.LightGray : Color.White;
                // show the sheet's selection
                if (sel != null && sel.Value.R1 <= rows && sel.Value.C1 <= cols)
                {
                    var a = sel.Value;
                    _grid.ClearSelection();
                    _grid.CurrentCell = _grid.Rows[a.R1 - 1].Cells[a.C1 - 1];
                    for (int r = a.R1; r <= Math.Min(a.R2, rows); r++)
                        for (int c = a.C1; c <= Math.Min(a.C2, cols); c++)
                            _grid.Rows[r - 1].Cells[c - 1].Selected = true;
                }
                var w = ws.Workbook.Windows[1];
                if (w.ScrollRow - 1 < rows && w.ScrollRow >= 1) try { _grid.FirstDisplayedScrollingRowIndex = w.ScrollRow - 1; } catch (InvalidOperationException) { }
                UpdateFormulaBar();
            }
            finally { _refreshing = false; }
        }

        private void UpdateFormulaBar()
        {
            var ws = _shownSheet;
            var cc = _grid.CurrentCell;
            if (ws == null || cc == null) { _formulaBar.Text = ""; return; }
            _formulaBar.Text = Worksheet.ColumnLetters(cc.ColumnIndex + 1) + (cc.RowIndex + 1) + ":  " + Convert.ToString(ws.GetFormula(cc.RowIndex + 1, cc.ColumnIndex + 1));
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            if (_refreshing || _shownSheet == null) return;
            var cells = _grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            if (cells.Count == 0) return;
            int r1 = cells.Min(c => c.RowIndex) + 1, r2 = cells.Max(c => c.RowIndex) + 1;
            int c1 = cells.Min(c => c.ColumnIndex) + 1, c2 = cells.Max(c => c.ColumnIndex) + 1;
            var ws = _shownSheet;
            var area = new Area(r1, c1, r2, c2);
            var old = ws.Selection?.A;
            UpdateFormulaBar();
            if (old.HasValue && old.Value.R1 == area.R1 && old.Value.C1 == area.C1 && old.Value.R2 == area.R2 && old.Value.C2 == area.C2) return;
            var target = new XlRange(ws, area);
            ws.Selection = target;
            Guard(() => ws.Workbook.RaiseSelectionChange(ws, target));
        }

        private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var ws = _shownSheet;
            if (ws == null) { e.Cancel = true; return; }
            var cell = ws.Look(e.RowIndex + 1, e.ColumnIndex + 1);
            if (ws.ProtectContents && cell.Locked)
            {
                e.Cancel = true;
                MessageBox.Show(this, "The cell or chart you're trying to change is on a protected sheet.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Typing into a cell with list validation is cancelled and a menu of the allowed
            // values opens instead. The host lets the user type into such a cell and checks the
            // entry against the list.
            if (cell?.Validation != null && cell.Validation.Type == (int)XlDVType.xlValidateList)
            {
                e.Cancel = true;
                ShowValidationList(ws, e.RowIndex, e.ColumnIndex, cell.Validation);
                return;
            }
            _refreshing = true;
            _grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Convert.ToString(ws.GetFormula(e.RowIndex + 1, e.ColumnIndex + 1));
            _refreshing = false;
        }

        private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var ws = _shownSheet;
            if (ws == null) return;
            string text = Convert.ToString(_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value) ?? "";
            string before = Convert.ToString(ws.GetFormula(e.RowIndex + 1, e.ColumnIndex + 1));
            if (text == before) { QueueRefresh(); return; }
            TypeIn(ws, e.RowIndex + 1, e.ColumnIndex + 1, text);
        }

        private void TypeIn(Worksheet ws, int row, int col, string text)
        {
            Guard(() => _app.TypeIntoCell(new XlRange(ws, new Area(row, col, row, col)), text));
            QueueRefresh();
        }

        /// <summary>Edit, Delete Sheet Rows: deletes the rows of the selection, as the host does.</summary>
        private void DeleteRows()
        {
            CommitEdit();
            var ws = _shownSheet;
            if (ws?.Selection == null) return;
            if (ws.ProtectContents)
            {
                MessageBox.Show(this, "The cell or chart you're trying to change is on a protected sheet.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _app.DeleteSheetRows(ws.Selection);
            QueueRefresh();
        }

        /// <summary>Insert, Table: makes a table over the selection, its first row the headers.</summary>
        private void InsertTable()
        {
            CommitEdit();
            var ws = _shownSheet;
            if (ws?.Selection != null) ws.ListObjects.Add(XlListObjectSourceType.xlSrcRange, ws.Selection, Type.Missing, XlYesNoGuess.xlYes);
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete clears the whole selection through UserEdit, which records Undo and raises
            // SheetChange. On a protected sheet, one cell that does not allow editing blocks the
            // whole clear.
            if (e.KeyCode != Keys.Delete || _grid.IsCurrentCellInEditMode || _shownSheet == null) return;
            var ws = _shownSheet;
            var sel = ws.Selection?.A;
            if (sel == null) return;
            e.Handled = true;
            if (ws.ProtectContents && new XlRange(ws, sel.Value).AllowEdit == false)
            {
                MessageBox.Show(this, "The cell or chart you're trying to change is on a protected sheet.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            UserEdit(ws, sel.Value, (r, c) => ws.SetEntry(r, c, null));
        }

        /// <summary>A change made by the user: recorded for Undo, applied, then SheetChange is raised.</summary>
        private void UserEdit(Worksheet ws, Area area, Action<int, int> apply)
        {
            var target = new XlRange(ws, area);
            _app.RecordUserEdit(target);
            for (int r = area.R1; r <= area.R2; r++)
                for (int c = area.C1; c <= area.C2; c++) apply(r, c);
            ws.Workbook.Saved = false;
            Guard(() => ws.Workbook.RaiseSheetChange(ws, target, true));
            QueueRefresh();
        }

        private void ShowValidationList(Worksheet ws, int row, int col, ValidationRule rule)
        {
            var values = new List<string>();
            string f = rule.Formula1 ?? "";
            if (f.StartsWith("="))
            {
                var r = ws.Workbook.ParseReference(f, ws);
                if (r != null) foreach (var (rr, cc) in r.CellPositions()) { var t = r.Sheet.GetText(rr, cc); if (t.Length > 0) values.Add(t); }
            }
            else values.AddRange(f.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            var menu = new ContextMenuStrip();
            foreach (var v in values)
            {
                var val = v;
                menu.Items.Add(val, null, (s, e) => TypeIn(ws, row + 1, col + 1, val));
            }
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("(clear)", null, (s, e) => UserEdit(ws, new Area(row + 1, col + 1, row + 1, col + 1), (r, c) => ws.SetEntry(r, c, null)));
            var rect = _grid.GetCellDisplayRectangle(col, row, false);
            menu.Show(_grid, new System.Drawing.Point(rect.Left, rect.Bottom));
        }

        private void CommitEdit()
        {
            if (_grid.IsCurrentCellInEditMode) _grid.EndEdit();
        }
    }
}
