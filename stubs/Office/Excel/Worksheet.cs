// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// the worksheet (_Worksheet / Worksheet), its cells in memory, and its shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>One cell's content and format.</summary>
    public sealed class Cell
    {
        public object Value;
        public string Formula;
        public string NumberFormat;
        public bool Locked = true;
        public int? InteriorColor;
        public int? FontColor;
        public double? FontSize;
        public bool? FontBold;
        public bool WrapText;
        public ValidationRule Validation;

        internal bool IsEmpty => Value == null && Formula == null && NumberFormat == null && Locked && InteriorColor == null
            && FontColor == null && FontSize == null && FontBold == null && !WrapText && Validation == null;
        internal Cell Clone() => (Cell)MemberwiseClone();

        /// <summary>Sets one format field (by name) on the cell.</summary>
        internal void SetField(string field, object v)
        {
            switch (field)
            {
                case nameof(NumberFormat): NumberFormat = (string)v; break;
                case nameof(Locked): Locked = (bool)v; break;
                case nameof(InteriorColor): InteriorColor = (int?)v; break;
                case nameof(FontColor): FontColor = (int?)v; break;
                case nameof(FontSize): FontSize = (double?)v; break;
                case nameof(FontBold): FontBold = (bool?)v; break;
                case nameof(WrapText): WrapText = (bool)v; break;
                case nameof(Validation): Validation = (ValidationRule)v; break;
            }
        }

        internal static readonly Cell Empty = new Cell();

        internal static int? ColorOrNull(object v)
        {
            if (v == null) return null;
            if (v is XlColorIndex) return null;
            int i = Convert.ToInt32(v);
            return i == (int)XlColorIndex.xlColorIndexNone ? (int?)null : i;
        }
    }

    /// <summary>A format given to a large area (whole rows/columns): applies to the cells made there later too.</summary>
    public sealed class FormatLayer
    {
        public Area Area;
        public string Field;
        public object Value;
    }

    public interface _Worksheet
    {
        Application Application { get; }
        dynamic Parent { get; }
        void Activate();
        void Delete();
        string Name { get; set; }
        bool ProtectContents { get; }
        void Unprotect(object Password = null);
        XlSheetVisibility Visible { get; set; }
        Shapes Shapes { get; }
        Range Cells { get; }
        Indexed<Range> Range { get; }
        Range get_Range(object Cell1, object Cell2 = null);
        Range Rows { get; }
        Range UsedRange { get; }
        void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null, object UserInterfaceOnly = null,
            object AllowFormattingCells = null, object AllowFormattingColumns = null, object AllowFormattingRows = null, object AllowInsertingColumns = null,
            object AllowInsertingRows = null, object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null);
        ListObjects ListObjects { get; }
    }

    public class Worksheet : _Worksheet
    {
        public const int MaxRows = 1048576, MaxCols = 16384;
        internal const double ColumnWidthPoints = 48, RowHeightPoints = 15;

        internal readonly Dictionary<long, Cell> CellMap = new Dictionary<long, Cell>();
        internal readonly Workbook Workbook;
        private string _name;
        private XlSheetVisibility _visible = XlSheetVisibility.xlSheetVisible;
        internal string ProtectionPassword;
        internal bool UserInterfaceOnly;
        internal Range Selection;

        internal Worksheet(Workbook wb, string name)
        {
            Workbook = wb; _name = name;
            ListObjects = new ListObjects(this);
            Shapes = new Shapes(this);
            Selection = new Range(this, new Area(1, 1, 1, 1));
        }

        internal static long Key(int r, int c) => ((long)r << 16) | (uint)c;
        internal Cell Peek(int r, int c) => CellMap.TryGetValue(Key(r, c), out var cell) ? cell : null;
        internal readonly List<FormatLayer> Layers = new List<FormatLayer>();

        internal Cell Get(int r, int c)
        {
            if (!CellMap.TryGetValue(Key(r, c), out var cell)) CellMap[Key(r, c)] = cell = LayerTemplate(r, c) ?? new Cell();
            return cell;
        }

        /// <summary>The cell, or what an empty cell there looks like (never change the result).</summary>
        internal Cell Look(int r, int c) => Peek(r, c) ?? LayerTemplate(r, c) ?? Cell.Empty;

        private Cell LayerTemplate(int r, int c)
        {
            Cell t = null;
            foreach (var l in Layers)
                if (l.Area.Contains(r, c)) (t = t ?? new Cell()).SetField(l.Field, l.Value);
            return t;
        }

        /// <summary>Sets a format field on every cell of the range (large areas: existing cells plus a layer for later ones).</summary>
        internal void Format(Range range, string field, object value)
        {
            foreach (var a in range.AreaList)
            {
                if ((long)a.Rows * a.Cols <= 100000)
                {
                    for (int r = a.R1; r <= a.R2; r++) for (int c = a.C1; c <= a.C2; c++) Get(r, c).SetField(field, value);
                    continue;
                }
                foreach (var kv in CellMap)
                    if (a.Contains((int)(kv.Key >> 16), (int)(kv.Key & 0xFFFF))) kv.Value.SetField(field, value);
                Layers.RemoveAll(l => l.Field == field && a.Intersect(l.Area) is Area i && i.R1 == l.Area.R1 && i.R2 == l.Area.R2 && i.C1 == l.Area.C1 && i.C2 == l.Area.C2);
                Layers.Add(new FormatLayer { Area = a, Field = field, Value = value });
            }
        }

        /// <summary>True if the range holds a locked cell.</summary>
        internal bool AnyLocked(Range range)
        {
            foreach (var a in range.AreaList)
            {
                if ((long)a.Rows * a.Cols <= 1000000)
                {
                    for (int r = a.R1; r <= a.R2; r++) for (int c = a.C1; c <= a.C2; c++) if (Look(r, c).Locked) return true;
                    continue;
                }
                if (CellMap.Any(kv => kv.Value.Locked && a.Contains((int)(kv.Key >> 16), (int)(kv.Key & 0xFFFF)))) return true;
                var last = Layers.LastOrDefault(l => l.Field == nameof(Cell.Locked) && l.Area.Intersect(a) != null);
                if (last == null || (bool)last.Value || last.Area.Intersect(a) is Area i && (i.R1 != a.R1 || i.R2 != a.R2 || i.C1 != a.C1 || i.C2 != a.C2)) return true;
            }
            return false;
        }
        internal void Remove(int r, int c) => CellMap.Remove(Key(r, c));
        internal void Changed() => Workbook.App.OnContentChanged(this);

        // ---- identity ----
        public Application Application => Workbook.App;
        public dynamic Parent => Workbook;
        public string Name
        {
            get => _name;
            set
            {
                // Names that begin or end with an apostrophe pass this check, though Excel rejects
                // them as well.
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
                    throw new COMException("That sheet name is not valid.");
                if (Workbook.SheetList.Any(s => s != this && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
                    throw new COMException("That name is already taken.");
                _name = value; Workbook.Saved = false; Changed();
            }
        }
        /// <summary>
        /// CodeName here is always the current Name, so it changes on every rename; in Excel the
        /// code name is a separate property that renaming a sheet leaves unchanged.
        /// </summary>
        public string CodeName => _name;
        public int Index => Workbook.SheetList.IndexOf(this) + 1;
        public XlSheetVisibility Visible
        {
            get => _visible;
            set
            {
                if (value != XlSheetVisibility.xlSheetVisible && Workbook.SheetList.Count(s => s._visible == XlSheetVisibility.xlSheetVisible && s != this) == 0)
                    throw new COMException("A workbook must contain at least one visible worksheet.");
                _visible = value; Workbook.Saved = false;
                if (value != XlSheetVisibility.xlSheetVisible && Workbook.ActiveSheetObj == this)
                    Workbook.SheetList.First(s => s._visible == XlSheetVisibility.xlSheetVisible).Activate();
                Changed();
            }
        }

        public void Activate()
        {
            if (_visible != XlSheetVisibility.xlSheetVisible) throw new COMException("Activate method of Worksheet class failed");
            if (Workbook.App.ActiveWorkbookObj != Workbook) Workbook.Activate();
            var old = Workbook.ActiveSheetObj;
            if (old == this) return;
            Workbook.ActiveSheetObj = this;
            if (old != null) Workbook.RaiseSheetDeactivate(old);
            Workbook.RaiseSheetActivate(this);
            Changed();
        }
        /// <summary>
        /// Replace is ignored: Select(false) only activates this sheet, whereas Excel adds the
        /// sheet to the group of selected sheets.
        /// </summary>
        public void Select(object Replace = null) => Activate();

        public void Delete()
        {
            if (Workbook.ProtectStructure) throw new COMException("Workbook is protected.");
            if (Workbook.SheetList.Count(s => s._visible == XlSheetVisibility.xlSheetVisible && s != this) == 0)
                throw new COMException("A workbook must contain at least one visible worksheet.");
            Workbook.RaiseBeforeSheetDelete(this);
            bool wasActive = Workbook.ActiveSheetObj == this;
            int i = Workbook.SheetList.IndexOf(this);
            Workbook.SheetList.Remove(this);
            foreach (var n in Workbook.Names.List) n.SheetDeleted(this);
            Workbook.Saved = false;
            if (wasActive)
            {
                Workbook.ActiveSheetObj = null;
                var next = Workbook.SheetList.Skip(Math.Max(0, i - 1)).Concat(Workbook.SheetList).First(s => s._visible == XlSheetVisibility.xlSheetVisible);
                next.Activate();
            }
            Changed();
        }

        public Worksheet Next => Index < Workbook.SheetList.Count ? Workbook.SheetList[Index] : null;
        public Worksheet Previous => Index > 1 ? Workbook.SheetList[Index - 2] : null;

        // ---- protection ----
        public bool ProtectContents { get; private set; }
        public bool ProtectionMode => ProtectContents && UserInterfaceOnly;
        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null, object UserInterfaceOnly = null,
            object AllowFormattingCells = null, object AllowFormattingColumns = null, object AllowFormattingRows = null, object AllowInsertingColumns = null,
            object AllowInsertingRows = null, object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null)
        {
            // A second Protect call on a sheet that is already protected changes nothing here, not
            // even UserInterfaceOnly, while Excel applies the new settings when Protect is called
            // again with the right password. DrawingObjects, Scenarios and every Allow argument
            // are ignored, so inserting, deleting, sorting and formatting stay blocked whatever
            // they say.
            if (ProtectContents) return;
            ProtectContents = Microsoft.Office.Interop.Excel.Range.Missing(Contents) || Convert.ToBoolean(Contents);
            ProtectionPassword = Microsoft.Office.Interop.Excel.Range.Missing(Password) ? null : Convert.ToString(Password);
            this.UserInterfaceOnly = !Microsoft.Office.Interop.Excel.Range.Missing(UserInterfaceOnly) && Convert.ToBoolean(UserInterfaceOnly);
            Workbook.Saved = false; Workbook.App.ClearUndo(); Changed();
        }
        public void Unprotect(object Password = null)
        {
            if (!ProtectContents) return;
            string pw = Microsoft.Office.Interop.Excel.Range.Missing(Password) ? null : Convert.ToString(Password);
            // Leaving out the password on a password-protected sheet throws here, while Excel
            // prompts the user for it instead.
            if (!string.IsNullOrEmpty(ProtectionPassword) && pw != ProtectionPassword)
                throw new COMException("The password you supplied is not correct.");
            ProtectContents = false; ProtectionPassword = null; UserInterfaceOnly = false;
            Workbook.Saved = false; Workbook.App.ClearUndo(); Changed();
        }

        /// <summary>Code may not change locked cells of a protected sheet (unless protected for the user interface only).</summary>
        internal void CheckWritable(Range r)
        {
            if (!ProtectContents || UserInterfaceOnly) return;
            if (AnyLocked(r)) throw new COMException("The cell or chart you're trying to change is on a protected sheet.");
        }

        // ---- ranges ----
        public Range Cells => new Range(this, new Area(1, 1, MaxRows, MaxCols));
        public Range Rows => new Range(this, new Area(1, 1, MaxRows, MaxCols)).Rows;
        public Range Columns => new Range(this, new Area(1, 1, MaxRows, MaxCols)).Columns;
        public Indexed<Range> Range => new Indexed<Range>(get_Range);
        public ListObjects ListObjects { get; }
        public Shapes Shapes { get; }

        public Range UsedRange
        {
            get
            {
                var keys = CellMap.Where(kv => !kv.Value.IsEmpty).Select(kv => kv.Key).ToList();
                if (keys.Count == 0) return new Range(this, new Area(1, 1, 1, 1));
                int r1 = keys.Min(k => (int)(k >> 16)), r2 = keys.Max(k => (int)(k >> 16));
                int c1 = keys.Min(k => (int)(k & 0xFFFF)), c2 = keys.Max(k => (int)(k & 0xFFFF));
                return new Range(this, new Area(r1, c1, r2, c2));
            }
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range first = Cell1 as Range ?? ParseReference(Convert.ToString(Cell1));
            if (Microsoft.Office.Interop.Excel.Range.Missing(Cell2)) return first;
            Range second = Cell2 as Range ?? ParseReference(Convert.ToString(Cell2));
            var a = first.A; var b = second.A;
            return new Range(first.Sheet, new Area(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2)));
        }

        /// <summary>"A1", "$A$1:$B$2", "A:C", "2:5", "R1C1:R2C2", "'Sheet 1'!A1", "A1,C3", or a defined name.</summary>
        internal Range ParseReference(string text)
        {
            var r = Workbook.ParseReference(text, this);
            if (r == null) throw new COMException("Exception from HRESULT: 0x800A03EC");
            return r;
        }

        private static readonly Regex A1 = new Regex(@"^\$?([A-Za-z]{1,3})?\$?(\d+)?$");
        private static readonly Regex RC = new Regex(@"^R(\d+)C(\d+)$", RegexOptions.IgnoreCase);

        /// <summary>Parses one area (no sheet prefix) or returns null.</summary>
        internal static Area? ParseArea(string s)
        {
            s = s.Trim();
            var parts = s.Split(':');
            if (parts.Length > 2 || parts.Length == 0) return null;
            var p = new List<(int r, int c)>();
            bool allRows = false, allCols = false;
            foreach (var part in parts)
            {
                var m = RC.Match(part);
                if (m.Success) { p.Add((int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))); continue; }
                m = A1.Match(part);
                if (!m.Success || part.Replace("$", "").Length == 0) return null;
                bool hasCol = m.Groups[1].Success, hasRow = m.Groups[2].Success;
                if (!hasCol && !hasRow) return null;
                int c = hasCol ? ColumnNumber(m.Groups[1].Value) : 0;
                int r = hasRow ? int.Parse(m.Groups[2].Value) : 0;
                if (!hasRow) allCols = true;
                if (!hasCol) allRows = true;
                if (c > MaxCols || r > MaxRows || (hasRow && r < 1)) return null;
                p.Add((r, c));
            }
            if (p.Count == 1) p.Add(p[0]);
            if (allCols) return new Area(1, p[0].c, MaxRows, p[1].c);
            if (allRows) return new Area(p[0].r, 1, p[1].r, MaxCols);
            return new Area(p[0].r, p[0].c, p[1].r, p[1].c);
        }

        public static int ColumnNumber(string letters)
        {
            int n = 0;
            foreach (char ch in letters.ToUpperInvariant()) n = n * 26 + (ch - 'A' + 1);
            return n;
        }

        public static string ColumnLetters(int col)
        {
            var sb = new StringBuilder();
            while (col > 0) { int m = (col - 1) % 26; sb.Insert(0, (char)('A' + m)); col = (col - 1) / 26; }
            return sb.ToString();
        }

        internal static string AreaAddress(Area a, bool rowAbs, bool colAbs, bool r1c1)
        {
            string rp = rowAbs ? "$" : "", cp = colAbs ? "$" : "";
            if (r1c1)
            {
                if (a.C1 == 1 && a.C2 == MaxCols) return a.R1 == a.R2 ? $"R{a.R1}" : $"R{a.R1}:R{a.R2}";
                if (a.R1 == 1 && a.R2 == MaxRows) return a.C1 == a.C2 ? $"C{a.C1}" : $"C{a.C1}:C{a.C2}";
                string one = $"R{a.R1}C{a.C1}";
                return a.Rows == 1 && a.Cols == 1 ? one : one + $":R{a.R2}C{a.C2}";
            }
            if (a.C1 == 1 && a.C2 == MaxCols) return $"{rp}{a.R1}:{rp}{a.R2}";
            if (a.R1 == 1 && a.R2 == MaxRows) return $"{cp}{ColumnLetters(a.C1)}:{cp}{ColumnLetters(a.C2)}";
            string s = $"{cp}{ColumnLetters(a.C1)}{rp}{a.R1}";
            return a.Rows == 1 && a.Cols == 1 ? s : s + $":{cp}{ColumnLetters(a.C2)}{rp}{a.R2}";
        }

        internal static string QuoteSheetName(string name)
            => Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$") && ParseArea(name) == null ? name : "'" + name.Replace("'", "''") + "'";

        // ---- values ----
        internal object GetValue(int r, int c, bool asDate = false)
        {
            var cell = Peek(r, c);
            if (cell == null) return null;
            object v = cell.Formula != null ? Workbook.EvaluateFormula(cell.Formula, this) : cell.Value;
            if (asDate && v is double d && cell.NumberFormat != null && NumberFormatter.IsDate(cell.NumberFormat))
                try { return DateTime.FromOADate(d); } catch (ArgumentException) { }
            return v;
        }

        internal object GetFormula(int r, int c)
        {
            var cell = Peek(r, c);
            if (cell == null) return "";
            if (cell.Formula != null) return cell.Formula;
            return cell.Value switch
            {
                null => "",
                double d => d.ToString("R", CultureInfo.InvariantCulture),
                bool b => b ? "TRUE" : "FALSE",
                _ => Convert.ToString(cell.Value, CultureInfo.InvariantCulture)
            };
        }

        internal string GetText(int r, int c)
        {
            var cell = Peek(r, c);
            return cell == null ? "" : NumberFormatter.Format(GetValue(r, c), cell.NumberFormat);
        }

        /// <summary>Stores what was typed or assigned: "=..." is a formula; numbers, dates and booleans are kept as the host keeps them.</summary>
        internal void SetEntry(int r, int c, object v)
        {
            if (v is string s && s.Length > 1 && s[0] == '=') { var cell = Get(r, c); cell.Formula = s; cell.Value = null; return; }
            object stored = Normalize(v);
            if (stored == null) { var e = Peek(r, c); if (e != null) { e.Value = null; e.Formula = null; } return; }
            var x = Get(r, c); x.Value = stored; x.Formula = null;
            if (v is DateTime && x.NumberFormat == null) x.NumberFormat = "m/d/yyyy";
        }

        internal static object Normalize(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case string s: return s.Length == 0 ? null : s;
                case bool _: return v;
                case DateTime dt: return dt.ToOADate();
                case TimeSpan ts: return ts.TotalDays;
                case DateTimeOffset dto: return dto.DateTime.ToOADate();
                case Guid g: return g.ToString();
                case char ch: return ch.ToString();
                case byte[] bytes: return BitConverter.ToString(bytes);
                case Enum en: return Convert.ToDouble(en);
                case IConvertible conv when v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is float || v is double || v is decimal:
                    return conv.ToDouble(CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }

        /// <summary>What a user typed into a cell, stored as the host would (numbers become numbers).</summary>
        internal void SetTyped(int r, int c, string text)
        {
            if (string.IsNullOrEmpty(text)) { SetEntry(r, c, null); return; }
            if (text[0] == '=') { SetEntry(r, c, text); return; }
            var fmt = Look(r, c).NumberFormat;
            if (fmt == "@") { SetEntry(r, c, text); return; }
            // Only plain numbers, with or without group separators, parse here, so entries such as
            // "50%" or a currency amount stay text; Excel stores those as numbers and gives the
            // cell a matching format.
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var d)) { SetEntry(r, c, d); return; }
            if (bool.TryParse(text, out var b)) { SetEntry(r, c, b); return; }
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt) && Regex.IsMatch(text, @"[-/.:]"))
            { SetEntry(r, c, dt); return; }
            SetEntry(r, c, text);
        }

        // ---- inserting and deleting cells ----
        /// <summary>Shifts cells in columns c1..c2 at and below row <paramref name="row"/> by n rows (n &lt; 0 deletes rows row..row-n-1).</summary>
        internal void ShiftRows(int row, int n, int c1, int c2, Range target)
        {
            CheckStructure();
            var moved = new Dictionary<long, Cell>();
            foreach (var kv in CellMap.ToList())
            {
                int r = (int)(kv.Key >> 16), c = (int)(kv.Key & 0xFFFF);
                if (c < c1 || c > c2 || r < row) continue;
                CellMap.Remove(kv.Key);
                if (n < 0 && r < row - n) continue;
                int nr = r + n;
                // Cells pushed past the last row are dropped without notice, while Excel refuses
                // the insert when nonblank cells would be shifted off the sheet.
                if (nr <= MaxRows) moved[Key(nr, c)] = kv.Value;
            }
            foreach (var kv in moved) CellMap[kv.Key] = kv.Value;
            Workbook.AdjustReferences(this, a => AdjustRows(a, row, n, c1, c2));
            AdjustLayers(a => AdjustRows(a, row, n, c1, c2));
            Workbook.Saved = false;
            Workbook.RaiseSheetChange(this, target, false);
        }

        internal void ShiftCols(int col, int n, int r1, int r2, Range target)
        {
            CheckStructure();
            var moved = new Dictionary<long, Cell>();
            foreach (var kv in CellMap.ToList())
            {
                int r = (int)(kv.Key >> 16), c = (int)(kv.Key & 0xFFFF);
                if (r < r1 || r > r2 || c < col) continue;
                CellMap.Remove(kv.Key);
                if (n < 0 && c < col - n) continue;
                int nc = c + n;
                // As with rows, cells pushed past the last column are dropped silently, where
                // Excel would refuse the insert.
                if (nc <= MaxCols) moved[Key(r, nc)] = kv.Value;
            }
            foreach (var kv in moved) CellMap[kv.Key] = kv.Value;
            Func<Area, Area?> adjust = a =>
            {
                var t = AdjustRows(new Area(a.C1, a.R1, a.C2, a.R2), col, n, r1, r2);
                return t == null ? (Area?)null : new Area(t.Value.C1, t.Value.R1, t.Value.C2, t.Value.R2);
            };
            Workbook.AdjustReferences(this, adjust);
            AdjustLayers(adjust);
            Workbook.Saved = false;
            Workbook.RaiseSheetChange(this, target, false);
        }

        private void AdjustLayers(Func<Area, Area?> adjust)
        {
            foreach (var l in Layers.ToList()) { var a = adjust(l.Area); if (a == null) Layers.Remove(l); else l.Area = a.Value; }
        }

        private void CheckStructure()
        {
            if (ProtectContents && !UserInterfaceOnly) throw new COMException("The cell or chart you're trying to change is on a protected sheet.");
        }

        /// <summary>How a reference moves when rows are inserted (n&gt;0) or deleted (n&lt;0) at <paramref name="row"/> in columns c1..c2; null if deleted.</summary>
        internal static Area? AdjustRows(Area a, int row, int n, int c1, int c2)
        {
            if (a.C1 < c1 || a.C2 > c2) return a;
            if (n > 0)
            {
                if (a.R1 >= row) return new Area(a.R1 + n, a.C1, Math.Min(MaxRows, a.R2 + n), a.C2);
                if (a.R2 >= row) return new Area(a.R1, a.C1, Math.Min(MaxRows, a.R2 + n), a.C2);
                return a;
            }
            int d1 = row, d2 = row - n - 1;
            if (a.R2 < d1) return a;
            if (a.R1 > d2) return new Area(a.R1 + n, a.C1, a.R2 + n, a.C2);
            int keepTop = Math.Max(0, d1 - a.R1), keepBottom = Math.Max(0, a.R2 - d2);
            if (keepTop + keepBottom == 0) return null;
            int nr1 = a.R1 < d1 ? a.R1 : d1;
            return new Area(nr1, a.C1, nr1 + keepTop + keepBottom - 1, a.C2);
        }

        /// <summary>Inserts the cut cells at the destination (a move of whole columns or rows within the same span).</summary>
        internal void MoveCut(Range cut, Range dest)
        {
            var s = cut.A; var d = dest.A;
            if (cut.Sheet != this) { CopyCells(cut, d.R1, d.C1, true); cut.Sheet.ClearCells(s); return; }
            var buffer = new Dictionary<(int, int), Cell>();
            for (int r = s.R1; r <= s.R2; r++)
                for (int c = s.C1; c <= s.C2; c++)
                    if (CellMap.TryGetValue(Key(r, c), out var cell)) { buffer[(r - s.R1, c - s.C1)] = cell; CellMap.Remove(Key(r, c)); }
            if (s.R1 == d.R1 && s.R2 == d.R2)
            {
                // move columns: close the gap, open a gap at the destination
                int w = s.Cols;
                int dc = d.C1 > s.C1 ? d.C1 - w : d.C1;
                MoveBlock(s.R1, s.R2, s.C2 + 1, MaxCols, -w);
                MoveBlock(s.R1, s.R2, dc, MaxCols - w, w);
                foreach (var kv in buffer) CellMap[Key(s.R1 + kv.Key.Item1, dc + kv.Key.Item2)] = kv.Value;
            }
            else
            {
                int h = s.Rows;
                int dr = d.R1 > s.R1 ? d.R1 - h : d.R1;
                MoveBlockRows(s.C1, s.C2, s.R2 + 1, -h);
                MoveBlockRows(s.C1, s.C2, dr, h);
                foreach (var kv in buffer) CellMap[Key(dr + kv.Key.Item1, s.C1 + kv.Key.Item2)] = kv.Value;
            }
            Workbook.Saved = false;
            Workbook.RaiseSheetChange(this, dest, false);
        }

        private void MoveBlock(int r1, int r2, int fromCol, int toCol, int dc)
        {
            var items = CellMap.Where(kv => { int r = (int)(kv.Key >> 16), c = (int)(kv.Key & 0xFFFF); return r >= r1 && r <= r2 && c >= fromCol && c <= toCol; }).ToList();
            foreach (var kv in items) CellMap.Remove(kv.Key);
            foreach (var kv in items) CellMap[Key((int)(kv.Key >> 16), (int)(kv.Key & 0xFFFF) + dc)] = kv.Value;
        }

        private void MoveBlockRows(int c1, int c2, int fromRow, int dr)
        {
            var items = CellMap.Where(kv => { int r = (int)(kv.Key >> 16), c = (int)(kv.Key & 0xFFFF); return c >= c1 && c <= c2 && r >= fromRow; }).ToList();
            foreach (var kv in items) CellMap.Remove(kv.Key);
            foreach (var kv in items) CellMap[Key((int)(kv.Key >> 16) + dr, (int)(kv.Key & 0xFFFF))] = kv.Value;
        }

        internal void ClearCells(Area a)
        {
            for (int r = a.R1; r <= a.R2; r++) for (int c = a.C1; c <= a.C2; c++) CellMap.Remove(Key(r, c));
        }

        internal void CopyCells(Range src, int r0, int c0, bool all, bool formats = false)
        {
            var s = src.A;
            for (int r = s.R1; r <= s.R2; r++)
                for (int c = s.C1; c <= s.C2; c++)
                {
                    var from = src.Sheet.Peek(r, c);
                    int tr = r0 + r - s.R1, tc = c0 + c - s.C1;
                    if (all) { if (from == null) Remove(tr, tc); else CellMap[Key(tr, tc)] = from.Clone(); continue; }
                    var to = Get(tr, tc);
                    if (formats)
                    {
                        to.NumberFormat = from?.NumberFormat; to.InteriorColor = from?.InteriorColor; to.FontColor = from?.FontColor;
                        to.FontSize = from?.FontSize; to.FontBold = from?.FontBold; to.WrapText = from?.WrapText ?? false; to.Locked = from?.Locked ?? true;
                    }
                    else { to.Formula = from?.Formula; to.Value = from?.Value; }
                }
            Workbook.Saved = false;
            Workbook.RaiseSheetChange(this, new Range(this, new Area(r0, c0, r0 + s.Rows - 1, c0 + s.Cols - 1)), false);
        }

        public override string ToString() => Name;
    }

    public class Shapes : IEnumerable
    {
        private readonly Worksheet _ws;
        internal readonly List<Shape> List = new List<Shape>();
        internal Shapes(Worksheet ws) { _ws = ws; }
        public int Count => List.Count;
        /// <summary>
        /// A name that is not found throws InvalidOperationException from First, and an index out
        /// of range throws ArgumentOutOfRangeException, not the COMException Excel raises.
        /// </summary>
        public Shape Item(object Index) => Index is string s ? List.First(x => x.Name == s) : List[Convert.ToInt32(Index) - 1];
        public Shape AddTextbox(Microsoft.Office.Core.MsoTextOrientation Orientation, float Left, float Top, float Width, float Height)
        {
            // Orientation is ignored. The number is the current count plus one, so after a
            // deletion a new box can repeat an existing name, while Excel keeps counting upward on
            // each sheet.
            var sh = new Shape(this) { Name = "TextBox " + (List.Count + 1), Left = Left, Top = Top, Width = Width, Height = Height };
            List.Add(sh); _ws.Workbook.Saved = false;
            return sh;
        }
        public IEnumerator GetEnumerator() => List.GetEnumerator();
        internal void Remove(Shape s) { List.Remove(s); _ws.Workbook.Saved = false; }
    }

    /// <summary>A text box on a sheet (the only kind of shape the add-in makes).</summary>
    public class Shape
    {
        private readonly Shapes _owner;
        internal Shape(Shapes owner) { _owner = owner; TextFrame = new TextFrame(); }
        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public Microsoft.Office.Core.MsoShapeType Type => Microsoft.Office.Core.MsoShapeType.msoTextBox;
        public TextFrame TextFrame { get; }
        public TextEffectFormat TextEffect { get; } = new TextEffectFormat();
        public FillFormat Fill { get; } = new FillFormat();
        public void Delete() => _owner.Remove(this);
    }

    public class TextFrame
    {
        internal readonly Characters Chars = new Characters();
        /// <summary>
        /// AutoSize is only stored here; setting it does not resize the shape as it does in Excel.
        /// </summary>
        public bool AutoSize { get; set; }
        /// <summary>
        /// Start and Length are ignored, and the whole text always comes back, whereas Excel
        /// returns only that span of characters.
        /// </summary>
        public Characters Characters(object Start = null, object Length = null) => Chars;
    }
    public class Characters { public string Text { get; set; } }
    public class TextEffectFormat { public float FontSize { get; set; } }
    public class FillFormat { public ColorFormat ForeColor { get; } = new ColorFormat(); }
    public class ColorFormat { public int RGB { get; set; } }
}
