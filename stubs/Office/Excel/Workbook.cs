// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// workbooks, their sheets, defined names and events, in memory; saved to and opened from the stand-in's own XML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void WorkbookEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void WorkbookEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void WorkbookEvents_SheetActivateEventHandler(object Sh);
    public delegate void WorkbookEvents_SheetDeactivateEventHandler(object Sh);
    public delegate void WorkbookEvents_BeforeSaveEventHandler(bool SaveAsUI, ref bool Cancel);
    public delegate void WorkbookEvents_AfterSaveEventHandler(bool Success);
    public delegate void WorkbookEvents_BeforeSheetDeleteEventHandler(object Sh);
    public delegate void WorkbookEvents_BeforeCloseEventHandler(ref bool Cancel);

    /// <summary>The workbook's events (cast a workbook to this to subscribe, or use the events on Workbook directly).</summary>
    public interface WorkbookEvents_Event
    {
        event WorkbookEvents_SheetChangeEventHandler SheetChange;
        event WorkbookEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        event WorkbookEvents_SheetActivateEventHandler SheetActivate;
        event WorkbookEvents_SheetDeactivateEventHandler SheetDeactivate;
        event WorkbookEvents_BeforeSaveEventHandler BeforeSave;
        event WorkbookEvents_AfterSaveEventHandler AfterSave;
        event WorkbookEvents_BeforeSheetDeleteEventHandler BeforeSheetDelete;
        event WorkbookEvents_BeforeCloseEventHandler BeforeClose;
    }

    public interface _Workbook
    {
        void Protect(object Password = null, object Structure = null, object Windows = null);
        void Unprotect(object Password = null);
    }

    public class Workbook : _Workbook, WorkbookEvents_Event
    {
        internal readonly Application App;
        internal readonly List<Worksheet> SheetList = new List<Worksheet>();
        internal Worksheet ActiveSheetObj;
        private string _password;

        internal Workbook(Application app, string name)
        {
            App = app; Name = name;
            Names = new Names(this);
            CustomXMLParts = new Microsoft.Office.Core.CustomXMLParts(this);
            Windows = new Windows(new Window(this));
        }

        public Application Application => App;
        public dynamic Parent => App;
        public string Name { get; private set; }
        public string Path { get; private set; } = "";
        public string FullName => Path.Length == 0 ? Name : System.IO.Path.Combine(Path, Name);
        public bool Saved { get; set; } = true;
        public bool ReadOnly { get; private set; }
        public bool ProtectStructure { get; private set; }
        /// <summary>Cloud auto-save: always off here (the stand-in saves only local files).</summary>
        public bool AutoSaveOn { get; set; }
        public Names Names { get; }
        public Windows Windows { get; }
        public Microsoft.Office.Core.CustomXMLParts CustomXMLParts { get; }
        public Sheets Worksheets => new Sheets(this);
        public Sheets Sheets => new Sheets(this);
        public dynamic ActiveSheet => ActiveSheetObj;

        public void Activate()
        {
            var old = App.ActiveWorkbookObj;
            if (old == this) return;
            App.ActiveWorkbookObj = this;
            if (old != null) App.RaiseWorkbookDeactivate(old);
            App.RaiseWorkbookActivate(this);
            App.RaiseWindowActivate(this, Windows[1]);
            App.OnContentChanged(null);
        }

        public void Protect(object Password = null, object Structure = null, object Windows = null)
        {
            _password = Microsoft.Office.Interop.Excel.Range.Missing(Password) ? null : Convert.ToString(Password);
            // The Windows argument is ignored in this stub; Excel also locks the workbook's window
            // size and position when it is true.
            ProtectStructure = Microsoft.Office.Interop.Excel.Range.Missing(Structure) || Convert.ToBoolean(Structure);
        }
        public void Unprotect(object Password = null)
        {
            string pw = Microsoft.Office.Interop.Excel.Range.Missing(Password) ? null : Convert.ToString(Password);
            if (ProtectStructure && !string.IsNullOrEmpty(_password) && pw != _password) throw new COMException("The password you supplied is not correct.");
            ProtectStructure = false; _password = null;
        }

        /// <summary>True if <paramref name="name"/> could be a defined name (not a cell reference, letters/digits/underscore/dot).</summary>
        public bool IsNameValid(string name)
            => !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[A-Za-z_\\][A-Za-z0-9_.\\]*$") && Worksheet.ParseArea(name) == null && name.Length <= 255;

        /// <summary>
        /// Only the ReadOnly flag changes here, and WritePassword and Notify are ignored; Excel
        /// reopens the file with the requested access mode.
        /// </summary>
        public void ChangeFileAccess(XlFileAccess Mode, object WritePassword = null, object Notify = null) { ReadOnly = Mode == XlFileAccess.xlReadOnly; }

        /// <summary>
        /// Does nothing in this stub, whereas Excel refreshes every external data range and
        /// PivotTable report in the workbook.
        /// </summary>
        public void RefreshAll() { }

        internal void MarkDirty() => Saved = false;

        // ---- save / close ----
        public void Save()
        {
            if (Path.Length == 0) { var f = App.AskSaveAsFileName?.Invoke(this); if (f == null) return; SaveAs(f); return; }
            SaveTo(FullName, false);
        }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null, object ReadOnlyRecommended = null,
            object CreateBackup = null, object AccessMode = null, object ConflictResolution = null, object AddToMru = null, object TextCodepage = null,
            object TextVisualLayout = null, object Local = null)
        {
            string file = System.IO.Path.GetFullPath(Convert.ToString(Filename));
            SaveTo(file, true);
        }

        public void SaveCopyAs(object Filename = null) => WorkbookFile.Write(this, Convert.ToString(Filename));

        private void SaveTo(string file, bool saveAsUI)
        {
            bool cancel = false;
            if (App.EnableEvents) App.Dispatch(() => { BeforeSave?.Invoke(saveAsUI, ref cancel); App.RaiseWorkbookBeforeSave(this, saveAsUI, ref cancel); });
            if (cancel) return;
            bool ok = true;
            try
            {
                WorkbookFile.Write(this, file);
                Path = System.IO.Path.GetDirectoryName(file); Name = System.IO.Path.GetFileName(file);
                Saved = true; ReadOnly = false;
            }
            catch (Exception) { ok = false; throw; }
            finally
            {
                if (App.EnableEvents) App.Dispatch(() => { AfterSave?.Invoke(ok); App.RaiseWorkbookAfterSave(this, ok); });
                App.OnContentChanged(null);
            }
        }

        /// <summary>Closes the workbook (asks the host window about unsaved changes unless SaveChanges is given or DisplayAlerts is off).</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            bool cancel = false;
            if (App.EnableEvents) App.Dispatch(() => { BeforeClose?.Invoke(ref cancel); App.RaiseWorkbookBeforeClose(this, ref cancel); });
            if (cancel) return;
            if (!Microsoft.Office.Interop.Excel.Range.Missing(SaveChanges))
            {
                if (Convert.ToBoolean(SaveChanges))
                {
                    if (!Microsoft.Office.Interop.Excel.Range.Missing(Filename)) SaveAs(Filename); else Save();
                }
            }
            else if (!Saved && App.DisplayAlerts && App.AskSaveChanges != null)
            {
                var answer = App.AskSaveChanges(this);
                if (answer == null) return;
                if (answer == true) { Save(); if (!Saved) return; }
            }
            App.RemoveWorkbook(this);
        }

        // ---- events ----
        public event WorkbookEvents_SheetChangeEventHandler SheetChange;
        public event WorkbookEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event WorkbookEvents_SheetActivateEventHandler SheetActivate;
        public event WorkbookEvents_SheetDeactivateEventHandler SheetDeactivate;
        public event WorkbookEvents_BeforeSaveEventHandler BeforeSave;
        public event WorkbookEvents_AfterSaveEventHandler AfterSave;
        public event WorkbookEvents_BeforeSheetDeleteEventHandler BeforeSheetDelete;
        public event WorkbookEvents_BeforeCloseEventHandler BeforeClose;

        internal void RaiseSheetChange(Worksheet ws, Range target, bool fromUser)
        {
            ws.Changed();
            if (!App.EnableEvents) return;
            App.Dispatch(() => { SheetChange?.Invoke(ws, target); App.RaiseSheetChange(ws, target); });
        }
        internal void RaiseSelectionChange(Worksheet ws, Range target)
        {
            if (!App.EnableEvents) return;
            App.Dispatch(() => { SheetSelectionChange?.Invoke(ws, target); App.RaiseSheetSelectionChange(ws, target); });
        }
        internal void RaiseSheetActivate(Worksheet ws)
        {
            if (!App.EnableEvents) return;
            App.Dispatch(() => { SheetActivate?.Invoke(ws); App.RaiseSheetActivate(ws); });
        }
        internal void RaiseSheetDeactivate(Worksheet ws)
        {
            // In this stub only the workbook's own handlers see the event, while Excel also raises
            // Application.SheetDeactivate.
            if (App.EnableEvents) App.Dispatch(() => SheetDeactivate?.Invoke(ws));
        }
        internal void RaiseBeforeSheetDelete(Worksheet ws)
        {
            if (App.EnableEvents) App.Dispatch(() => BeforeSheetDelete?.Invoke(ws));
        }

        // ---- sheets ----
        internal Worksheet AddSheet(string name, int index)
        {
            if (ProtectStructure) throw new COMException("Workbook is protected and cannot be changed.");
            if (name == null) { int n = SheetList.Count + 1; while (SheetList.Any(s => s.Name.Equals("Sheet" + n, StringComparison.OrdinalIgnoreCase))) n++; name = "Sheet" + n; }
            var ws = new Worksheet(this, name);
            SheetList.Insert(Math.Max(0, Math.Min(index, SheetList.Count)), ws);
            Saved = false;
            return ws;
        }

        internal Worksheet FindSheet(string name) => SheetList.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Applies a move of cells on <paramref name="ws"/> to the names and list objects that refer to it.</summary>
        internal void AdjustReferences(Worksheet ws, Func<Area, Area?> adjust)
        {
            foreach (var n in Names.List) n.Adjust(ws, adjust);
            foreach (ListObject lo in ws.ListObjects.List.ToList())
            {
                var a = adjust(lo.Area);
                if (a == null) ws.ListObjects.List.Remove(lo); else lo.Area = a.Value;
            }
        }

        // ---- references and formulas ----
        /// <summary>Parses "=Sheet1!$A$1:$B$2", "'My sheet'!A1,A3", "A1" (on <paramref name="defaultSheet"/>) or a defined name; null if it isn't a reference.</summary>
        internal Range ParseReference(string text, Worksheet defaultSheet, int depth = 0)
        {
            if (text == null || depth > 10) return null;
            text = text.Trim();
            if (text.StartsWith("=")) text = text.Substring(1).Trim();
            if (text.Length == 0) return null;
            Worksheet sheet = null;
            var areas = new List<Area>();
            foreach (var piece in SplitTopLevel(text, ','))
            {
                string p = piece.Trim();
                Worksheet s = defaultSheet;
                int bang = p.LastIndexOf('!');
                if (bang > 0)
                {
                    string sn = p.Substring(0, bang);
                    if (sn.StartsWith("'") && sn.EndsWith("'")) sn = sn.Substring(1, sn.Length - 2).Replace("''", "'");
                    sn = Regex.Replace(sn, @"^\[[^\]]*\]", "");
                    s = FindSheet(sn);
                    if (s == null) return null;
                    p = p.Substring(bang + 1);
                }
                var a = Worksheet.ParseArea(p);
                if (a == null)
                {
                    var name = Names.Find(p);
                    var r = name?.Target(depth + 1);
                    if (r == null) return null;
                    s = r.Sheet; areas.AddRange(r.AreaList);
                }
                else
                {
                    if (s == null) return null;
                    areas.Add(a.Value);
                }
                if (sheet != null && s != sheet) return null;
                sheet = s;
            }
            return sheet == null ? null : new Range(sheet, areas);
        }

        private static IEnumerable<string> SplitTopLevel(string s, char sep)
        {
            bool q = false; int start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'') q = !q;
                else if (s[i] == sep && !q) { yield return s.Substring(start, i - start); start = i + 1; }
            }
            yield return s.Substring(start);
        }

        /// <summary>No formula engine: a formula that is a constant or a reference gives that value; other formulas give null.</summary>
        internal object EvaluateFormula(string formula, Worksheet ws, int depth = 0)
        {
            string f = formula.Substring(1).Trim();
            if (double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (f.Length >= 2 && f[0] == '"' && f[f.Length - 1] == '"') return f.Substring(1, f.Length - 2).Replace("\"\"", "\"");
            if (f.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (f.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            if (depth > 20) return null;
            var r = ParseReference(f, ws);
            if (r == null) return null;
            var cell = r.Sheet.Peek(r.Row, r.Column);
            if (cell == null) return null;
            return cell.Formula != null ? EvaluateFormula(cell.Formula, r.Sheet, depth + 1) : cell.Value;
        }

        internal void Load(string file)
        {
            Path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file));
            Name = System.IO.Path.GetFileName(file);
        }

        public override string ToString() => Name;
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application _app;
        internal readonly List<Workbook> List = new List<Workbook>();
        internal Workbooks(Application app) { _app = app; }
        public int Count => List.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Workbook this[object Index] => Item(Index);
        /// <summary>
        /// A string that matches no workbook gives a COMException, but a number outside 1..Count
        /// gives the list's ArgumentOutOfRangeException; Excel raises its "Subscript out of range"
        /// COM error for both.
        /// </summary>
        public Workbook Item(object Index)
            => Index is string s ? List.FirstOrDefault(w => string.Equals(w.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException("Subscript out of range")
                                 : List[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();

        /// <summary>A new workbook with one sheet.</summary>
        public Workbook Add(object Template = null) => _app.NewWorkbookInternal();

        /// <summary>Opens a workbook saved by the stand-in (or returns it if already open).</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null, object Editable = null,
            object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
            => _app.OpenWorkbookInternal(Filename);
    }

    /// <summary>The worksheets of a workbook (Worksheets and Sheets are the same here: the stand-in has no chart sheets).</summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook _wb;
        internal Sheets(Workbook wb) { _wb = wb; }
        public int Count => _wb.SheetList.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public dynamic this[object Index] => Item(Index);
        public dynamic Item(object Index)
        {
            if (Index is string s) return _wb.FindSheet(s) ?? throw new COMException("Subscript out of range");
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > _wb.SheetList.Count) throw new COMException("Subscript out of range");
            return _wb.SheetList[i - 1];
        }
        public IEnumerator GetEnumerator() => _wb.SheetList.ToList().GetEnumerator();

        /// <summary>Adds a sheet (before the active sheet unless Before/After is given), activates it and returns it.</summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // The Type argument is ignored and a worksheet is always added; Excel can also add
            // chart and other sheet types.
            int index = _wb.ActiveSheetObj == null ? _wb.SheetList.Count : _wb.SheetList.IndexOf(_wb.ActiveSheetObj);
            if (Before is Worksheet b) index = _wb.SheetList.IndexOf(b);
            else if (After is Worksheet a) index = _wb.SheetList.IndexOf(a) + 1;
            int n = Microsoft.Office.Interop.Excel.Range.Missing(Count) ? 1 : Convert.ToInt32(Count);
            Worksheet ws = null;
            for (int i = 0; i < n; i++) ws = _wb.AddSheet(null, index + i);
            ws.Activate();
            return ws;
        }
    }

    public class Names : IEnumerable
    {
        private readonly Workbook _wb;
        internal readonly List<Name> List = new List<Name>();
        internal Names(Workbook wb) { _wb = wb; }
        public int Count => List.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Name this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
        internal Name Find(string name) => List.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));

        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            if (Microsoft.Office.Interop.Excel.Range.Missing(Index)) Index = IndexLocal;
            if (Index is string s) return Find(s) ?? throw new COMException("Exception from HRESULT: 0x800A03EC");
            if (Microsoft.Office.Interop.Excel.Range.Missing(Index) && RefersTo is string rt)
                return List.FirstOrDefault(n => n.RefersTo == rt) ?? throw new COMException("Exception from HRESULT: 0x800A03EC");
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > List.Count) throw new COMException("Exception from HRESULT: 0x800A03EC");
            return List[i - 1];
        }

        /// <summary>
        /// MacroType, ShortcutKey and Category are accepted but ignored, and Comment stays empty;
        /// in Excel they make the name a macro name with a shortcut key and category.
        /// </summary>
        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null,
            object RefersToR1C1Local = null)
        {
            string name = Convert.ToString(Microsoft.Office.Interop.Excel.Range.Missing(Name) ? NameLocal : Name);
            if (!_wb.IsNameValid(name)) throw new COMException("The syntax of this name isn't correct.");
            object refersTo = RefersTo;
            if (Microsoft.Office.Interop.Excel.Range.Missing(refersTo)) refersTo = RefersToLocal;
            if (Microsoft.Office.Interop.Excel.Range.Missing(refersTo)) refersTo = RefersToR1C1;
            if (Microsoft.Office.Interop.Excel.Range.Missing(refersTo)) refersTo = RefersToR1C1Local;
            var n = Find(name);
            if (n == null) { n = new Name(_wb, name); List.Add(n); }
            n.Set(refersTo);
            if (!Microsoft.Office.Interop.Excel.Range.Missing(Visible)) n.Visible = Convert.ToBoolean(Visible);
            _wb.Saved = false;
            return n;
        }
    }

    /// <summary>A defined name: a reference to cells (kept up to date when cells move) or a constant formula.</summary>
    /// <summary>Holds <c>Name.Name</c> (a member can't share its own class's name).</summary>
    public abstract class NameMembers
    {
        internal Workbook Wb;
        internal string NameText;
        public string Name { get => NameText; set { NameText = value; Wb.Saved = false; } }
    }

    public class Name : NameMembers
    {
        private Workbook _wb => Wb;
        internal Worksheet Sheet;
        internal List<Area> Areas;
        internal string Formula;

        internal Name(Workbook wb, string name) { Wb = wb; NameText = name; }

        public string NameLocal => NameText;
        public bool Visible { get; set; } = true;
        public string Comment { get; set; } = "";
        public dynamic Parent => _wb;
        public int Index => _wb.Names.List.IndexOf(this) + 1;

        internal void Set(object refersTo)
        {
            if (refersTo is Range r) { Sheet = r.Sheet; Areas = r.AreaList.ToList(); Formula = null; return; }
            string s = Convert.ToString(refersTo, CultureInfo.InvariantCulture) ?? "";
            var target = _wb.ParseReference(s, _wb.ActiveSheetObj);
            if (target != null && !s.TrimStart('=').Trim().Equals(NameText, StringComparison.OrdinalIgnoreCase))
            { Sheet = target.Sheet; Areas = target.AreaList.ToList(); Formula = null; }
            else { Sheet = null; Areas = null; Formula = s.StartsWith("=") ? s : "=" + s; }
        }

        internal Range Target(int depth = 0)
        {
            if (Sheet != null) return new Range(Sheet, Areas);
            return Formula == null ? null : _wb.ParseReference(Formula, null, depth);
        }

        public string RefersTo
        {
            get => Sheet != null ? "=" + string.Join(",", Areas.Select(a => Worksheet.QuoteSheetName(Sheet.Name) + "!" + Worksheet.AreaAddress(a, true, true, false))) : Formula;
            set { Set(value); _wb.Saved = false; }
        }
        public string RefersToLocal { get => RefersTo; set => RefersTo = value; }
        public string RefersToR1C1
        {
            get => Sheet != null ? "=" + string.Join(",", Areas.Select(a => Worksheet.QuoteSheetName(Sheet.Name) + "!" + Worksheet.AreaAddress(a, true, true, true))) : Formula;
            set { Set(value); _wb.Saved = false; }
        }
        public dynamic Value { get => RefersTo; set => RefersTo = Convert.ToString(value); }

        public Range RefersToRange => Target() ?? throw new COMException("Exception from HRESULT: 0x800A03EC");

        public void Delete() { _wb.Names.List.Remove(this); _wb.Saved = false; }

        internal void Adjust(Worksheet ws, Func<Area, Area?> adjust)
        {
            if (Sheet != ws) return;
            var list = new List<Area>();
            foreach (var a in Areas) { var n = adjust(a); if (n != null) list.Add(n.Value); }
            if (list.Count == 0) SheetDeleted(ws); else Areas = list;
        }

        internal void SheetDeleted(Worksheet ws)
        {
            if (Sheet != ws) return;
            Sheet = null; Areas = null; Formula = "=#REF!";
        }
    }
}
