// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// the Application (workbooks, active objects, settings, the user's typing and row deletes in the host window and Undo of the
// last one, macros) and its events, plus Window(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);

    /// <summary>The application's events (cast the application to this to subscribe, or use the events on Application directly).</summary>
    public interface AppEvents_Event
    {
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_NewWorkbookEventHandler NewWorkbook;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        event AppEvents_WindowActivateEventHandler WindowActivate;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        event AppEvents_SheetChangeEventHandler SheetChange;
        event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        event AppEvents_SheetActivateEventHandler SheetActivate;
    }

    public class Application : AppEvents_Event
    {
        internal Workbook ActiveWorkbookObj;
        private readonly Dictionary<string, Func<object[], object>> _macros = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);
        private bool _screenUpdating = true;
        private object _statusBar = false;
        private int _bookCounter;
        private UndoRecord _undo;

        public Application() { Workbooks = new Workbooks(this); COMAddIns = new COMAddIns(); }

        /// <summary>The loaded add-ins, as a workbook macro reaches them: COMAddIns.Item("ProgId").Object.</summary>
        public COMAddIns COMAddIns { get; }

        // ---- hooks for the host window (not part of the object model) ----
        /// <summary>Raised when cells, sheets or workbooks change, so a window can redraw (held while ScreenUpdating is false).</summary>
        public event Action<Worksheet> ContentChanged;
        /// <summary>Raised when StatusBar or Cursor change.</summary>
        public event Action StatusChanged;
        /// <summary>Asks where to save a workbook that has no file yet; null cancels.</summary>
        public Func<Workbook, string> AskSaveAsFileName;
        /// <summary>Asks whether to save changes before closing: true, false, or null to cancel.</summary>
        public Func<Workbook, bool?> AskSaveChanges;
        /// <summary>Tells whether the user is editing a cell in the window (then the host is not Ready).</summary>
        public Func<bool> IsEditingCell;
        /// <summary>Schedules a call on the UI thread after a delay (set by the host window; without it OnTime runs at once).</summary>
        public Action<TimeSpan, Action> Schedule;
        /// <summary>Registers a macro that Run and OnTime can call by name.</summary>
        public void RegisterMacro(string name, Func<object[], object> macro) => _macros[name] = macro;

        internal void OnContentChanged(Worksheet ws) { if (_screenUpdating) ContentChanged?.Invoke(ws); }

        /// <summary>The host window's thread: events are raised there, as the host raises them on its main thread.</summary>
        public System.ComponentModel.ISynchronizeInvoke UiThread { get; set; }

        internal void Dispatch(Action a)
        {
            var ui = UiThread;
            if (ui != null && ui.InvokeRequired) ui.Invoke(a, null); else a();
        }

        // ---- workbooks ----
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook => ActiveWorkbookObj;
        public dynamic ActiveSheet => ActiveWorkbookObj?.ActiveSheetObj;
        public Window ActiveWindow => ActiveWorkbookObj?.Windows[1];
        public dynamic Selection => ActiveWorkbookObj?.ActiveSheetObj?.Selection;
        public Range ActiveCell
        {
            get
            {
                var sel = ActiveWorkbookObj?.ActiveSheetObj?.Selection;
                return sel == null ? null : new Range(sel.Sheet, new Area(sel.Row, sel.Column, sel.Row, sel.Column));
            }
        }
        public Sheets Worksheets => ActiveWorkbookObj?.Worksheets;
        public Sheets Sheets => ActiveWorkbookObj?.Sheets;
        public Names Names => ActiveWorkbookObj?.Names;
        public Range Cells => ActiveWorkbookObj?.ActiveSheetObj?.Cells;

        internal Workbook NewWorkbookInternal()
        {
            var wb = new Workbook(this, "Book" + (++_bookCounter));
            wb.AddSheet("Sheet1", 0);
            wb.ActiveSheetObj = wb.SheetList[0];
            wb.Saved = true;
            Workbooks.List.Add(wb);
            wb.Activate();
            if (EnableEvents) Dispatch(() => NewWorkbook?.Invoke(wb));
            OnContentChanged(null);
            return wb;
        }

        internal Workbook OpenWorkbookInternal(string file)
        {
            string full = System.IO.Path.GetFullPath(file);
            var open = Workbooks.List.FirstOrDefault(w => string.Equals(w.FullName, full, StringComparison.OrdinalIgnoreCase));
            if (open != null) { open.Activate(); return open; }
            var wb = new Workbook(this, System.IO.Path.GetFileName(full));
            bool events = EnableEvents;
            EnableEvents = false;
            try { WorkbookFile.Read(wb, full); }
            finally { EnableEvents = events; }
            wb.Load(full);
            wb.Saved = true;
            Workbooks.List.Add(wb);
            // The opened workbook is the active one when WorkbookOpen is raised; the activation events follow it.
            var previous = ActiveWorkbookObj;
            ActiveWorkbookObj = wb;
            if (EnableEvents) Dispatch(() => WorkbookOpen?.Invoke(wb));
            if (Workbooks.List.Contains(wb) && ActiveWorkbookObj == wb) { ActiveWorkbookObj = previous; wb.Activate(); }
            OnContentChanged(null);
            return wb;
        }

        internal void RemoveWorkbook(Workbook wb)
        {
            Workbooks.List.Remove(wb);
            if (ActiveWorkbookObj == wb)
            {
                ActiveWorkbookObj = null;
                Workbooks.List.LastOrDefault()?.Activate();
            }
            OnContentChanged(null);
        }

        // ---- settings ----
        public bool EnableEvents { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        /// <summary>False while the user is editing a cell.</summary>
        public bool Ready => IsEditingCell == null || !IsEditingCell();
        public bool ScreenUpdating
        {
            get => _screenUpdating;
            set { bool was = _screenUpdating; _screenUpdating = value; if (value && !was) ContentChanged?.Invoke(null); }
        }
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        private XlMousePointer _cursor = XlMousePointer.xlDefault;
        public XlMousePointer Cursor { get => _cursor; set { _cursor = value; StatusChanged?.Invoke(); } }
        /// <summary>Text shown in the status bar, or false for the host's own text.</summary>
        public dynamic StatusBar { get => _statusBar; set { _statusBar = value; StatusChanged?.Invoke(); } }
        /// <summary>The host window's handle (0 when there is no window).</summary>
        public int Hwnd { get; set; }
        public string Version => "16.0";
        public string Name => "Microsoft Excel";

        // ---- undo ----
        private sealed class UndoRecord { public Worksheet Sheet; public Area Area; public List<(int r, int c, Cell cell)> Before; public Action Restore; }

        /// <summary>Called by the host window before a user edit is applied, so that Undo can restore it.</summary>
        public void RecordUserEdit(Range target)
        {
            var before = target.CellPositions().Select(p => (p.r, p.c, target.Sheet.Peek(p.r, p.c)?.Clone())).ToList();
            _undo = new UndoRecord { Sheet = target.Sheet, Area = target.A, Before = before };
        }

        /// <summary>Called by the host window when the user types into a cell: recorded for Undo, stored as typed, then SheetChange.
        /// A value typed in the row just below a table makes the table one row longer, as the host's AutoCorrect does; the new row
        /// takes its columns' number formats and font colours (undone with the typing).</summary>
        public void TypeIntoCell(Range cell, string text)
        {
            var ws = cell.Sheet; var a = cell.A;
            RecordUserEdit(cell);
            ws.SetTyped(a.R1, a.C1, text);
            foreach (var lo in ws.ListObjects.List.Where(l => text.Length > 0 && a.R1 == l.Area.R2 + 1 && a.C1 >= l.Area.C1 && a.C1 <= l.Area.C2))
            {
                var was = lo.Area;
                _undo.Restore += () => lo.Area = was;
                _undo.Before.AddRange(Enumerable.Range(was.C1, was.Cols).Where(c => c != a.C1).Select(c => (a.R1, c, ws.Peek(a.R1, c)?.Clone())));
                lo.CarryFormatsDown(a.R1);
                lo.Area = new Area(was.R1, was.C1, a.R1, was.C2);
            }
            ws.Workbook.Saved = false;
            ws.Workbook.RaiseSheetChange(ws, cell, true);
        }

        /// <summary>Called by the host window when the user deletes the rows of the selection: recorded for Undo (the sheet's cells,
        /// tables, names and formats as they were), then <c>EntireRow.Delete()</c>, which raises SheetChange.</summary>
        public void DeleteSheetRows(Range selection)
        {
            var ws = selection.Sheet;
            var cells = ws.CellMap.ToDictionary(kv => kv.Key, kv => kv.Value.Clone());
            var tables = ws.ListObjects.List.Select(l => (l, l.Area)).ToList();
            var names = ws.Workbook.Names.List.Select(n => (n, n.Sheet, n.Areas, n.Formula)).ToList();
            var layers = ws.Layers.Select(l => (l, l.Area)).ToList();
            _undo = new UndoRecord { Sheet = ws, Area = selection.EntireRow.A, Before = new List<(int r, int c, Cell cell)>(), Restore = () =>
            {
                ws.CellMap.Clear(); foreach (var kv in cells) ws.CellMap[kv.Key] = kv.Value;
                ws.ListObjects.List.Clear(); foreach (var (l, a) in tables) { l.Area = a; ws.ListObjects.List.Add(l); }
                foreach (var (n, sheet, areas, formula) in names) { n.Sheet = sheet; n.Areas = areas; n.Formula = formula; }
                ws.Layers.Clear(); foreach (var (l, a) in layers) { l.Area = a; ws.Layers.Add(l); }
            } };
            selection.EntireRow.Delete();
        }

        internal void ClearUndo() => _undo = null;

        /// <summary>Reverts the last edit the user made in the window.</summary>
        public void Undo()
        {
            var u = _undo ?? throw new COMException("Undo method of Application class failed");
            _undo = null;
            foreach (var (r, c, cell) in u.Before)
                if (cell == null) u.Sheet.Remove(r, c); else u.Sheet.CellMap[Worksheet.Key(r, c)] = cell.Clone();
            u.Restore?.Invoke();
            u.Sheet.Workbook.RaiseSheetChange(u.Sheet, new Range(u.Sheet, u.Area), true);
        }

        // ---- clipboard of ranges ----
        internal Range CutRange, CopyRange;
        public dynamic CutCopyMode
        {
            get => CutRange != null ? 2 : CopyRange != null ? 1 : (object)false;
            set { CutRange = null; CopyRange = null; }
        }

        // ---- calculation helpers ----
        public Range Intersect(Range Arg1, Range Arg2, params object[] More)
        {
            var ranges = new List<Range> { Arg1, Arg2 };
            ranges.AddRange(More.OfType<Range>());
            if (ranges.Any(r => r == null || r.Sheet != Arg1.Sheet)) return null;
            List<Area> cur = Arg1.AreaList.ToList();
            foreach (var r in ranges.Skip(1))
                cur = cur.SelectMany(a => r.AreaList.Select(b => a.Intersect(b))).Where(x => x != null).Select(x => x.Value).ToList();
            return cur.Count == 0 ? null : new Range(Arg1.Sheet, cur);
        }

        public Range Union(Range Arg1, Range Arg2, params object[] More)
        {
            var areas = Arg1.AreaList.Concat(Arg2.AreaList).Concat(More.OfType<Range>().SelectMany(r => r.AreaList));
            return new Range(Arg1.Sheet, areas);
        }

        /// <summary>A reference gives its Range; a constant or reference formula its value; anything else the #NAME? error value.</summary>
        public dynamic Evaluate(object Name)
        {
            string s = Convert.ToString(Name, CultureInfo.InvariantCulture);
            var wb = ActiveWorkbookObj;
            if (wb == null) return ErrName;
            var r = wb.ParseReference(s, wb.ActiveSheetObj);
            if (r != null) return r;
            var v = wb.EvaluateFormula(s.StartsWith("=") ? s : "=" + s, wb.ActiveSheetObj);
            return v ?? ErrName;
        }
        public dynamic _Evaluate(object Name) => Evaluate(Name);
        internal const int ErrName = -2146826259;

        /// <summary>Converts the references in a formula between A1 and R1C1 styles (absolute references only, as the add-in uses them).</summary>
        public dynamic ConvertFormula(object Formula, XlReferenceStyle FromReferenceStyle, object ToReferenceStyle = null, object ToAbsolute = null, object RelativeTo = null)
        {
            string f = Convert.ToString(Formula);
            var to = Microsoft.Office.Interop.Excel.Range.Missing(ToReferenceStyle) ? FromReferenceStyle : (XlReferenceStyle)Convert.ToInt32(ToReferenceStyle);
            if (to == FromReferenceStyle) return f;
            if (FromReferenceStyle == XlReferenceStyle.xlR1C1)
                return Regex.Replace(f, @"R(\d+)C(\d+)", m => "$" + Worksheet.ColumnLetters(int.Parse(m.Groups[2].Value)) + "$" + m.Groups[1].Value);
            return Regex.Replace(f, @"(?<![A-Za-z0-9_])\$?([A-Za-z]{1,3})\$?(\d+)(?![A-Za-z0-9_(])", m => $"R{m.Groups[2].Value}C{Worksheet.ColumnNumber(m.Groups[1].Value)}");
        }

        /// <summary>Asks the user for a file name to save under (false if cancelled).</summary>
        public dynamic GetSaveAsFilename(object InitialFilename = null, object FileFilter = null, object FilterIndex = null, object Title = null, object ButtonText = null)
        {
            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                if (!Microsoft.Office.Interop.Excel.Range.Missing(InitialFilename)) dlg.FileName = Convert.ToString(InitialFilename);
                if (!Microsoft.Office.Interop.Excel.Range.Missing(Title)) dlg.Title = Convert.ToString(Title);
                if (!Microsoft.Office.Interop.Excel.Range.Missing(FileFilter))
                {
                    var parts = Convert.ToString(FileFilter).Split(',');
                    dlg.Filter = string.Join("|", parts.Select(p => p.Trim()));
                }
                return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? (object)dlg.FileName : false;
            }
        }

        // ---- macros ----
        /// <summary>Runs a macro registered with RegisterMacro; an unknown macro fails as the host's does.</summary>
        public dynamic Run(object Macro, params object[] Args)
        {
            string name = Convert.ToString(Macro);
            int bang = name.LastIndexOf('!');
            if (bang >= 0) name = name.Substring(bang + 1);
            if (!_macros.TryGetValue(name, out var m))
                throw new COMException($"Cannot run the macro '{name}'. The macro may not be available in this workbook or all macros may be disabled.");
            return m(Args.Where(a => !Microsoft.Office.Interop.Excel.Range.Missing(a)).ToArray());
        }

        /// <summary>Runs a registered macro at the given time; an unknown macro (no VBA runs here) is only recorded on stderr.</summary>
        public void OnTime(object EarliestTime, string Procedure, object LatestTime = null, object Schedule = null)
        {
            if (!_macros.ContainsKey(Procedure)) { Console.Error.WriteLine($"OnTime: macro '{Procedure}' is not registered; not run."); return; }
            var when = EarliestTime is DateTime dt ? dt : DateTime.Now;
            var delay = when - DateTime.Now;
            if (delay < TimeSpan.Zero) delay = TimeSpan.Zero;
            Action call = () => { try { Run(Procedure); } catch (COMException) { } };
            if (this.Schedule != null) this.Schedule(delay, call); else call();
        }

        /// <summary>Closes every workbook (asking about unsaved ones); false if the user cancelled.</summary>
        public void Quit()
        {
            foreach (var wb in Workbooks.List.ToList()) wb.Close();
        }

        // ---- events ----
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_NewWorkbookEventHandler NewWorkbook;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_WindowActivateEventHandler WindowActivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_SheetActivateEventHandler SheetActivate;

        internal void RaiseWorkbookActivate(Workbook wb) { if (EnableEvents) Dispatch(() => WorkbookActivate?.Invoke(wb)); }
        internal void RaiseWorkbookDeactivate(Workbook wb) { if (EnableEvents) Dispatch(() => WorkbookDeactivate?.Invoke(wb)); }
        internal void RaiseWindowActivate(Workbook wb, Window wn) { if (EnableEvents) Dispatch(() => WindowActivate?.Invoke(wb, wn)); }
        internal void RaiseWorkbookBeforeClose(Workbook wb, ref bool cancel) { WorkbookBeforeClose?.Invoke(wb, ref cancel); }
        internal void RaiseWorkbookBeforeSave(Workbook wb, bool ui, ref bool cancel) { WorkbookBeforeSave?.Invoke(wb, ui, ref cancel); }
        internal void RaiseWorkbookAfterSave(Workbook wb, bool ok) { WorkbookAfterSave?.Invoke(wb, ok); }
        internal void RaiseSheetChange(Worksheet ws, Range target) { SheetChange?.Invoke(ws, target); }
        internal void RaiseSheetSelectionChange(Worksheet ws, Range target) { SheetSelectionChange?.Invoke(ws, target); }
        internal void RaiseSheetActivate(Worksheet ws) { SheetActivate?.Invoke(ws); }
    }

    /// <summary>A workbook's window (one per workbook here).</summary>
    public class Window
    {
        internal readonly Workbook Workbook;
        internal Window(Workbook wb) { Workbook = wb; }
        public bool DisplayGridlines { get; set; } = true;
        public int ScrollRow { get; set; } = 1;
        public int ScrollColumn { get; set; } = 1;
        public string Caption => Workbook.Name;
        public dynamic Parent => Workbook;
        public void Activate() => Workbook.Activate();
    }

    public class Windows : IEnumerable
    {
        private readonly Window _w;
        internal Windows(Window w) { _w = w; }
        public int Count => 1;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Window this[object Index] => Convert.ToInt32(Index) == 1 ? _w : throw new COMException("Subscript out of range");
        public IEnumerator GetEnumerator() { yield return _w; }
    }

    /// <summary>An add-in as the host lists it; Object is what the add-in offers to automation.</summary>
    public class COMAddIn
    {
        public string ProgId { get; internal set; }
        public string Description { get; internal set; }
        public bool Connect { get; set; } = true;
        public object Object { get; set; }
    }

    public class COMAddIns : IEnumerable<COMAddIn>
    {
        private readonly List<COMAddIn> _items = new List<COMAddIn>();
        public int Count => _items.Count;
        public COMAddIn Item(object Index) => Index is int i ? _items[i - 1] : _items.Find(x => string.Equals(x.ProgId, Index as string, StringComparison.OrdinalIgnoreCase));
        internal void Add(COMAddIn item) => _items.Add(item);
        public IEnumerator<COMAddIn> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
