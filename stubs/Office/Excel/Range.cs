// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// Range and the small objects hanging off it (Areas, Font, Interior, Validation), working in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A rectangle of cells, 1-based, inclusive.</summary>
    public struct Area
    {
        public int R1, C1, R2, C2;
        public Area(int r1, int c1, int r2, int c2) { R1 = Math.Min(r1, r2); C1 = Math.Min(c1, c2); R2 = Math.Max(r1, r2); C2 = Math.Max(c1, c2); }
        public int Rows => R2 - R1 + 1;
        public int Cols => C2 - C1 + 1;
        public bool Contains(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
        public Area? Intersect(Area o)
        {
            int r1 = Math.Max(R1, o.R1), c1 = Math.Max(C1, o.C1), r2 = Math.Min(R2, o.R2), c2 = Math.Min(C2, o.C2);
            return r1 <= r2 && c1 <= c2 ? new Area(r1, c1, r2, c2) : (Area?)null;
        }
    }

    /// <summary>Indexed-property helper: lets callers write <c>x.Range[a, b]</c>, <c>x.Resize[r, c]</c> and so on.</summary>
    public sealed class Indexed<T>
    {
        private readonly Func<object, object, T> _get;
        internal Indexed(Func<object, object, T> get) { _get = get; }
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public T this[object a, object b = null] => _get(a, b);
    }

    /// <summary><c>Range.Address</c>: reads as a string, or with arguments as <c>Address[RowAbsolute, ColumnAbsolute, ReferenceStyle]</c>.</summary>
    public sealed class AddressProperty
    {
        private readonly Range _r;
        internal AddressProperty(Range r) { _r = r; }
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public string this[object RowAbsolute, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null]
            => _r.get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);
        public override string ToString() => _r.get_Address();
        public static implicit operator string(AddressProperty a) => a.ToString();
    }

    /// <summary>Holds <c>Range[...]</c> for Range (a member can't share its own class's name).</summary>
    public abstract class RangeIndexedProperties
    {
        public Indexed<Range> Range => new Indexed<Range>(((Range)this).get_Range);
    }

    public class Range : RangeIndexedProperties, IEnumerable
    {
        internal readonly Worksheet Sheet;
        internal readonly List<Area> AreaList;

        internal Range(Worksheet ws, params Area[] areas) { Sheet = ws; AreaList = areas.ToList(); }
        internal Range(Worksheet ws, IEnumerable<Area> areas) { Sheet = ws; AreaList = areas.ToList(); }
        internal Area A => AreaList[0];
        private Application App => Sheet.Application;

        internal static bool Missing(object o) => o == null || o == Type.Missing || o is System.Reflection.Missing;

        // ---- identity ----
        public Application Application => App;
        public Worksheet Worksheet => Sheet;
        public dynamic Parent => Sheet;
        public int Row => A.R1;
        public int Column => A.C1;
        /// <summary>Cells; for a Rows or Columns view, the rows or columns (of the first area).</summary>
        public int Count => _rowsView ? A.Rows : _colsView ? A.Cols : (int)Math.Min(int.MaxValue, AreaList.Sum(a => (long)a.Rows * a.Cols));
        public long CountLarge => AreaList.Sum(a => (long)a.Rows * a.Cols);
        public Areas Areas => new Areas(this);
        public ListObject ListObject => Sheet.ListObjects.Cast<ListObject>().FirstOrDefault(l => l.Area.Contains(A.R1, A.C1));

        internal IEnumerable<(int r, int c)> CellPositions()
        {
            foreach (var a in AreaList)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                        yield return (r, c);
        }

        public IEnumerator GetEnumerator()
        {
            if (_rowsView || _colsView) { for (int i = 1; i <= Count; i++) yield return get_Item(i); yield break; }
            foreach (var (r, c) in CellPositions()) yield return new Range(Sheet, new Area(r, c, r, c));
        }

        // ---- sub-ranges ----
        public Range Cells => _rowsView || _colsView ? new Range(Sheet, AreaList) : this;
        public Range Rows => new Range(Sheet, AreaList) { _rowsView = true };
        public Range Columns => new Range(Sheet, AreaList) { _colsView = true };
        private bool _rowsView, _colsView;

        /// <summary>Item by (row, column) relative to the range, or by a single index (row-major, or per row/column for Rows/Columns).</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public dynamic this[object RowIndex, object ColumnIndex = null] => get_Item(RowIndex, ColumnIndex);

        public dynamic get_Item(object RowIndex, object ColumnIndex = null)
        {
            int i = Convert.ToInt32(RowIndex);
            if (Missing(ColumnIndex))
            {
                if (_rowsView) return new Range(Sheet, new Area(A.R1 + i - 1, A.C1, A.R1 + i - 1, A.C2));
                if (_colsView) return new Range(Sheet, new Area(A.R1, A.C1 + i - 1, A.R2, A.C1 + i - 1));
                int cols = A.Cols;
                int r = (i - 1) / cols, c = (i - 1) % cols;
                return new Range(Sheet, new Area(A.R1 + r, A.C1 + c, A.R1 + r, A.C1 + c));
            }
            int j = ColumnIndex is string s ? Worksheet.ColumnNumber(s) : Convert.ToInt32(ColumnIndex);
            return new Range(Sheet, new Area(A.R1 + i - 1, A.C1 + j - 1, A.R1 + i - 1, A.C1 + j - 1));
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            var target = Sheet.get_Range(Cell1, Cell2);
            // Cells handed in as ranges stand where they are on the sheet; only text references count from this range.
            if (Cell1 is Range) return target;
            return new Range(Sheet, target.AreaList.Select(a => new Area(a.R1 + A.R1 - 1, a.C1 + A.C1 - 1, a.R2 + A.R1 - 1, a.C2 + A.C1 - 1)));
        }

        public Range get_Resize(object RowSize = null, object ColumnSize = null)
        {
            int rows = Missing(RowSize) ? A.Rows : Convert.ToInt32(RowSize);
            int cols = Missing(ColumnSize) ? A.Cols : Convert.ToInt32(ColumnSize);
            return new Range(Sheet, new Area(A.R1, A.C1, A.R1 + rows - 1, A.C1 + cols - 1));
        }
        public Indexed<Range> Resize => new Indexed<Range>(get_Resize);

        public Range get_Offset(object RowOffset = null, object ColumnOffset = null)
        {
            int dr = Missing(RowOffset) ? 0 : Convert.ToInt32(RowOffset);
            int dc = Missing(ColumnOffset) ? 0 : Convert.ToInt32(ColumnOffset);
            return new Range(Sheet, AreaList.Select(a => new Area(a.R1 + dr, a.C1 + dc, a.R2 + dr, a.C2 + dc)));
        }
        public Indexed<Range> Offset => new Indexed<Range>(get_Offset);

        public Range EntireRow => new Range(Sheet, AreaList.Select(a => new Area(a.R1, 1, a.R2, Worksheet.MaxCols)));
        public Range EntireColumn => new Range(Sheet, AreaList.Select(a => new Area(1, a.C1, Worksheet.MaxRows, a.C2)));
        internal bool IsEntireRows => AreaList.All(a => a.C1 == 1 && a.C2 == Worksheet.MaxCols);
        internal bool IsEntireColumns => AreaList.All(a => a.R1 == 1 && a.R2 == Worksheet.MaxRows);

        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            // Visible cells: rows/columns are never hidden in the stand-in, so all cells are visible.
            return this;
        }

        // ---- address ----
        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null)
        {
            // RelativeTo is ignored, so R1C1 addresses can't be relative to another cell as in
            // Excel, and AddressLocal gives the same text as Address rather than the user's
            // language.
            bool ra = Missing(RowAbsolute) || Convert.ToBoolean(RowAbsolute);
            bool ca = Missing(ColumnAbsolute) || Convert.ToBoolean(ColumnAbsolute);
            bool r1c1 = !Missing(ReferenceStyle) && (XlReferenceStyle)Convert.ToInt32(ReferenceStyle) == XlReferenceStyle.xlR1C1;
            bool ext = !Missing(External) && Convert.ToBoolean(External);
            string s = string.Join(",", AreaList.Select(a => Worksheet.AreaAddress(a, ra, ca, r1c1)));
            if (ext) s = "[" + Sheet.Workbook.Name + "]" + Worksheet.QuoteSheetName(Sheet.Name) + "!" + s;
            return s;
        }
        public string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null)
            => get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);
        public AddressProperty Address => new AddressProperty(this);
        public AddressProperty AddressLocal => new AddressProperty(this);

        // ---- values ----
        private object Read(Func<int, int, object> cell)
        {
            var a = A;
            if (a.Rows == 1 && a.Cols == 1) return cell(a.R1, a.C1);
            var arr = (object[,])Array.CreateInstance(typeof(object), new[] { a.Rows, a.Cols }, new[] { 1, 1 });
            for (int r = 1; r <= a.Rows; r++)
                for (int c = 1; c <= a.Cols; c++)
                    arr[r, c] = cell(a.R1 + r - 1, a.C1 + c - 1);
            return arr;
        }

        private void Write(object value, Action<int, int, object> cell)
        {
            Sheet.CheckWritable(this);
            App.ClearUndo();
            // the host grows a table down over values written from inside it into the rows below (AutoCorrect "include new rows"),
            // its columns' number formats and font colours carried onto the new rows
            if (value != null)
                foreach (var lo in Sheet.ListObjects.List)
                    if (A.R1 > lo.Area.R1 && A.R1 <= lo.Area.R2 + 1 && A.R2 > lo.Area.R2 && A.C1 >= lo.Area.C1 && A.C2 <= lo.Area.C2)
                    {
                        lo.CarryFormatsDown(A.R2);
                        lo.Area = new Area(lo.Area.R1, lo.Area.C1, A.R2, lo.Area.C2);
                    }
            if (value is Array arr && arr.Rank == 2)
            {
                // Cells outside the array's bounds are emptied here, where Excel fills them with
                // #N/A.
                int lr = arr.GetLowerBound(0), lc = arr.GetLowerBound(1);
                foreach (var a in AreaList)
                    for (int r = a.R1; r <= a.R2; r++)
                        for (int c = a.C1; c <= a.C2; c++)
                        {
                            int i = r - a.R1 + lr, j = c - a.C1 + lc;
                            cell(r, c, i <= arr.GetUpperBound(0) && j <= arr.GetUpperBound(1) ? arr.GetValue(i, j) : null);
                        }
            }
            else if (value is Array arr1 && arr1.Rank == 1)
            {
                int l = arr1.GetLowerBound(0);
                foreach (var (r, c) in CellPositions())
                {
                    int j = c - A.C1 + l;
                    cell(r, c, j <= arr1.GetUpperBound(0) ? arr1.GetValue(j) : null);
                }
            }
            else if (Worksheet.Normalize(value) == null && Count > 100000)
                foreach (var (r, c) in ExistingCells()) cell(r, c, null);
            else foreach (var (r, c) in CellPositions()) cell(r, c, value);
            Sheet.Workbook.Saved = false;
            Sheet.Workbook.RaiseSheetChange(Sheet, this, fromUser: false);
        }

        // text written from code is entered as if typed (numbers become numbers, unless the cell's format is text)
        private void Enter(int r, int c, object v) { if (v is string s) Sheet.SetTyped(r, c, s); else Sheet.SetEntry(r, c, v); }

        public dynamic Value2
        {
            get => Read((r, c) => Sheet.GetValue(r, c));
            set => Write((object)value, Enter);
        }

        public dynamic Value
        {
            get => Read((r, c) => Sheet.GetValue(r, c, asDate: true));
            set => Write((object)value, Enter);
        }
        public dynamic get_Value(object RangeValueDataType = null) => Value;
        public void set_Value(object RangeValueDataType, object value) => Value = value;

        public dynamic Formula
        {
            get => Read((r, c) => Sheet.GetFormula(r, c));
            set => Write((object)value, (r, c, v) => Sheet.SetEntry(r, c, v));
        }
        /// <summary>
        /// FormulaLocal and NumberFormatLocal are the same as Formula and NumberFormat here, while
        /// Excel reads and writes them in the user's language and list separators.
        /// </summary>
        public dynamic FormulaLocal { get => Formula; set => Formula = value; }

        /// <summary>
        /// Excel gives a multi-cell range's text when all its cells show the same text, but this
        /// stub gives null for any range of more than one cell.
        /// </summary>
        public dynamic Text => A.Rows == 1 && A.Cols == 1 ? Sheet.GetText(A.R1, A.C1) : (object)null;

        public bool HasFormula => CellPositions().Any(p => Sheet.Peek(p.r, p.c)?.Formula != null);

        // ---- formats ----
        private object Same<T>(Func<Cell, T> f, T dflt)
        {
            object first = null; bool any = false;
            foreach (var (r, c) in CellPositions().Take(100000))
            {
                object v = f(Sheet.Look(r, c));
                if (!any) { first = v; any = true; }
                else if (!Equals(first, v)) return null;
            }
            return first;
        }

        internal void Format(string field, object value)
        {
            Sheet.Workbook.App.ClearUndo();
            Sheet.Format(this, field, value);
            Sheet.Workbook.Saved = false;
            Sheet.Changed();
        }

        public dynamic NumberFormat
        {
            get => Same(c => c.NumberFormat ?? "General", "General");
            set { string s = value == null ? null : Convert.ToString(value); Format(nameof(Cell.NumberFormat), string.IsNullOrEmpty(s) || s == "General" ? null : s); }
        }
        public dynamic NumberFormatLocal { get => NumberFormat; set => NumberFormat = value; }

        public dynamic Locked
        {
            get => Same(c => c.Locked, true);
            set { bool b = Convert.ToBoolean(value); Format(nameof(Cell.Locked), b); }
        }

        public dynamic WrapText
        {
            get => Same(c => c.WrapText, false);
            set { bool b = Convert.ToBoolean(value); Format(nameof(Cell.WrapText), b); }
        }

        /// <summary>
        /// Hidden always reads false and ignores what is set, while in Excel setting it on entire
        /// rows or columns hides them.
        /// </summary>
        public dynamic Hidden
        {
            get => false;
            set { }
        }

        /// <summary>
        /// These three are kept only on this Range object and not on the cells, so another Range
        /// over the same cells doesn't see them; in Excel setting them formats the cells.
        /// </summary>
        public dynamic VerticalAlignment { get; set; }
        public dynamic IndentLevel { get; set; }
        public dynamic Style { get; set; }

        public Font Font => new Font(this);
        public Interior Interior => new Interior(this);
        public Validation Validation => new Validation(this);

        /// <summary>
        /// Positions and sizes take every column and row to be the same width and height, whereas
        /// Excel measures the real ones.
        /// </summary>
        public dynamic Left => (A.C1 - 1) * Worksheet.ColumnWidthPoints;
        public dynamic Top => (A.R1 - 1) * Worksheet.RowHeightPoints;
        public dynamic Width => A.Cols * Worksheet.ColumnWidthPoints;
        public dynamic Height => A.Rows * Worksheet.RowHeightPoints;

        /// <summary>False if the range holds a locked cell of a protected sheet.</summary>
        public bool AllowEdit
        {
            get
            {
                return !Sheet.ProtectContents || !Sheet.AnyLocked(this);
            }
        }

        /// <summary>Scrolls the window to the range.</summary>
        public object Show()
        {
            var w = Sheet.Workbook.Windows[1];
            w.ScrollRow = A.R1; w.ScrollColumn = A.C1;
            Sheet.Changed();
            return true;
        }

        /// <summary>
        /// AutoFit changes nothing here, while Excel fits the widths or heights to the contents.
        /// </summary>
        public object AutoFit() => true;

        // ---- edits ----
        /// <summary>The positions of the cells that exist in the range.</summary>
        internal List<(int r, int c)> ExistingCells()
            => Sheet.CellMap.Keys.Select(k => ((int)(k >> 16), (int)(k & 0xFFFF))).Where(p => AreaList.Any(a => a.Contains(p.Item1, p.Item2))).ToList();

        public object Clear()
        {
            Sheet.CheckWritable(this);
            App.ClearUndo();
            foreach (var (r, c) in ExistingCells()) Sheet.Remove(r, c);
            foreach (var a in AreaList) Sheet.Layers.RemoveAll(l => l.Area.Intersect(a) is Area i && i.R1 == l.Area.R1 && i.R2 == l.Area.R2 && i.C1 == l.Area.C1 && i.C2 == l.Area.C2);
            Sheet.Workbook.Saved = false; Sheet.Workbook.RaiseSheetChange(Sheet, this, false); return true;
        }
        public object ClearContents()
        {
            Sheet.CheckWritable(this);
            App.ClearUndo();
            foreach (var (r, c) in ExistingCells()) { var cell = Sheet.Peek(r, c); cell.Value = null; cell.Formula = null; }
            Sheet.Workbook.Saved = false;
            Sheet.Workbook.RaiseSheetChange(Sheet, this, false);
            return true;
        }
        public object ClearFormats()
        {
            foreach (var f in new[] { nameof(Cell.NumberFormat), nameof(Cell.InteriorColor), nameof(Cell.FontColor), nameof(Cell.FontSize), nameof(Cell.FontBold) }) Format(f, null);
            Format(nameof(Cell.WrapText), false);
            return true;
        }

        public object Select()
        {
            if (Sheet.Workbook.ActiveSheetObj != Sheet) Sheet.Activate();
            Sheet.Selection = this;
            Sheet.Changed();
            Sheet.Workbook.RaiseSelectionChange(Sheet, this);
            return true;
        }
        public object Activate() => Select();

        /// <summary>
        /// CopyOrigin is ignored here, while Excel by default carries the formatting of
        /// neighbouring cells onto the inserted ones.
        /// </summary>
        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            var cut = App.CutRange;
            if (cut != null) { App.CutRange = null; Sheet.MoveCut(cut, this); return true; }
            bool right = !Missing(Shift) && (XlInsertShiftDirection)Convert.ToInt32(Shift) == XlInsertShiftDirection.xlShiftToRight;
            var a = A;
            if (IsEntireRows) Sheet.ShiftRows(a.R1, a.Rows, 1, Worksheet.MaxCols, this);
            else if (IsEntireColumns) Sheet.ShiftCols(a.C1, a.Cols, 1, Worksheet.MaxRows, this);
            else if (right) Sheet.ShiftCols(a.C1, a.Cols, a.R1, a.R2, this);
            else Sheet.ShiftRows(a.R1, a.Rows, a.C1, a.C2, this);
            return true;
        }

        public object Delete(object Shift = null)
        {
            bool left = !Missing(Shift) && (XlDeleteShiftDirection)Convert.ToInt32(Shift) == XlDeleteShiftDirection.xlShiftToLeft;
            var a = A;
            if (IsEntireRows) Sheet.ShiftRows(a.R1, -a.Rows, 1, Worksheet.MaxCols, this);
            else if (IsEntireColumns) Sheet.ShiftCols(a.C1, -a.Cols, 1, Worksheet.MaxRows, this);
            else if (left) Sheet.ShiftCols(a.C1, -a.Cols, a.R1, a.R2, this);
            else Sheet.ShiftRows(a.R1, -a.Rows, a.C1, a.C2, this);
            return true;
        }

        /// <summary>
        /// Destination is ignored and the range is only marked as cut, where Excel given a
        /// destination moves the cells at once.
        /// </summary>
        public object Cut(object Destination = null) { App.CutRange = this; App.CopyRange = null; return true; }

        public object Copy(object Destination = null)
        {
            if (Missing(Destination)) { App.CopyRange = this; App.CutRange = null; return true; }
            var dest = (Range)Destination;
            dest.Sheet.CopyCells(this, dest.A.R1, dest.A.C1, all: true);
            return true;
        }

        /// <summary>
        /// Operation, SkipBlanks and Transpose are ignored here, though Excel applies them when
        /// pasting.
        /// </summary>
        public object PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteFormulas, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null)
        {
            var src = App.CopyRange;
            if (src == null) return false;
            Sheet.CopyCells(src, A.R1, A.C1, all: false, formats: Paste == XlPasteType.xlPasteFormats);
            return true;
        }

        public override string ToString() => get_Address();
    }

    public class Areas : IEnumerable
    {
        private readonly Range _r;
        internal Areas(Range r) { _r = r; }
        public int Count => _r.AreaList.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Range this[int Index] => Item(Index);
        public Range Item(int Index) => new Range(_r.Sheet, _r.AreaList[Index - 1]);
        public IEnumerator GetEnumerator() { foreach (var a in _r.AreaList) yield return new Range(_r.Sheet, a); }
    }

    public class Font
    {
        private readonly Range _r;
        internal Font(Range r) { _r = r; }
        /// <summary>OLE colour (0x00BBGGRR).</summary>
        public dynamic Color
        {
            get => ReadSame(c => c.FontColor, 0);
            set { object v = value; _r.Format(nameof(Cell.FontColor), Cell.ColorOrNull(v)); }
        }
        public dynamic Size
        {
            get => ReadSame(c => c.FontSize, 11.0);
            set { object v = value; _r.Format(nameof(Cell.FontSize), v == null ? (double?)null : Convert.ToDouble(v)); }
        }
        public dynamic Bold
        {
            get => ReadSame(c => c.FontBold, false);
            set { object v = value; _r.Format(nameof(Cell.FontBold), (bool?)Convert.ToBoolean(v)); }
        }
        private object ReadSame<T>(Func<Cell, T> f, object dflt)
        {
            object first = null; bool any = false;
            foreach (var (r, c) in _r.CellPositions())
            {
                object v = f(_r.Sheet.Look(r, c));
                v = v ?? dflt;
                if (!any) { first = v; any = true; } else if (!Equals(first, v)) return null;
            }
            return first;
        }
    }

    public class Interior
    {
        private readonly Range _r;
        internal Interior(Range r) { _r = r; }
        /// <summary>OLE colour (0x00BBGGRR); xlColorIndexNone for no fill.</summary>
        public dynamic Color
        {
            get
            {
                object first = null; bool any = false;
                foreach (var (r, c) in _r.CellPositions())
                {
                    object v = _r.Sheet.Look(r, c).InteriorColor ?? 16777215;
                    if (!any) { first = v; any = true; } else if (!Equals(first, v)) return null;
                }
                return first;
            }
            set { object v = value; _r.Format(nameof(Cell.InteriorColor), Cell.ColorOrNull(v)); }
        }
    }

    /// <summary>Data validation of a range: the stand-in keeps list validation (a drop-down of values).</summary>
    public class Validation
    {
        private readonly Range _r;
        internal Validation(Range r) { _r = r; }

        /// <summary>
        /// AlertStyle, Operator and Formula2 are dropped, so only the type and Formula1 are kept;
        /// Excel keeps them all and raises an error when the cells already have validation.
        /// </summary>
        public void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            var v = new ValidationRule { Type = (int)Type, Formula1 = Microsoft.Office.Interop.Excel.Range.Missing(Formula1) ? null : Convert.ToString(Formula1) };
            _r.Format(nameof(Cell.Validation), v);
        }
        public void Delete() => _r.Format(nameof(Cell.Validation), null);

        private ValidationRule Rule => _r.Sheet.Look(_r.Row, _r.Column).Validation;
        public int Type => Rule == null ? throw new COMException("No validation") : Rule.Type;
        public string Formula1 => Rule?.Formula1;
        /// <summary>
        /// These five settings live only on this Validation object, which Range.Validation builds
        /// anew on each access, so they never reach the cells as they do in Excel.
        /// </summary>
        public bool InCellDropdown { get; set; } = true;
        public bool IgnoreBlank { get; set; } = true;
        public bool ShowError { get; set; } = true;
        public string ErrorMessage { get; set; }
        public string ErrorTitle { get; set; }
    }

    public sealed class ValidationRule
    {
        public int Type;
        public string Formula1;
    }
}
