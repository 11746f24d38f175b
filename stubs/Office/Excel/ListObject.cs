// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// tables on a sheet (ListObject) with their columns and rows, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class ListObjects : IEnumerable
    {
        private readonly Worksheet _ws;
        internal readonly List<ListObject> List = new List<ListObject>();
        internal ListObjects(Worksheet ws) { _ws = ws; }
        public int Count => List.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public ListObject this[object Index] => get_Item(Index);
        public ListObject get_Item(object Index) => Item(Index);
        public ListObject Item(object Index)
            => Index is string s ? List.FirstOrDefault(l => string.Equals(l.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException("Subscript out of range")
                                 : List[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();

        /// <summary>Makes a table of the source range (its first row is the header row).</summary>
        public ListObject Add(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlYes, object Destination = null, object TableStyleName = null)
        {
            // Only the source's first area is used, and the header flag, destination and style
            // name are ignored, so the first row always becomes the header; Excel given xlNo adds
            // a header row above the data instead.
            var src = Source as Range ?? _ws.Selection;
            var area = src.A;
            if (_ws.ListObjects.List.Any(l => l.Area.Intersect(area) != null)) throw new COMException("A table can't overlap another table.");
            var names = _ws.Workbook.SheetList.SelectMany(s => s.ListObjects.List).Select(l => l.Name).ToList();
            int n = 1; while (names.Contains("Table" + n)) n++;
            var lo = new ListObject(_ws, "Table" + n, area);
            if (area.Rows == 1) lo.Area = new Area(area.R1, area.C1, area.R1 + 1, area.C2);
            lo.FillHeaders();
            List.Add(lo);
            _ws.Workbook.Saved = false;
            _ws.Changed();
            return lo;
        }
    }

    public class ListObject
    {
        internal readonly Worksheet Sheet;
        internal Area Area;
        private string _name;

        internal ListObject(Worksheet ws, string name, Area area) { Sheet = ws; _name = name; Area = area; }

        public string Name { get => _name; set { _name = value; Sheet.Workbook.Saved = false; } }
        public string DisplayName { get => Name; set => Name = value; }
        public dynamic Parent => Sheet;
        public Range Range => new Range(Sheet, Area);
        public Range HeaderRowRange => new Range(Sheet, new Area(Area.R1, Area.C1, Area.R1, Area.C2));
        public Range DataBodyRange => Area.Rows > 1 ? new Range(Sheet, new Area(Area.R1 + 1, Area.C1, Area.R2, Area.C2)) : null;
        public ListColumns ListColumns => new ListColumns(this);
        public ListRows ListRows => new ListRows(this);
        /// <summary>
        /// These four are only stored in this stub, while in Excel setting them shows or hides the
        /// filter buttons, header row or totals row, or restyles the table.
        /// </summary>
        public bool ShowAutoFilter { get; set; } = true;
        public bool ShowHeaders { get; set; } = true;
        public bool ShowTotals { get; set; }
        public dynamic TableStyle { get; set; }
        public AutoFilter AutoFilter => new AutoFilter();

        /// <summary>Gives the table a new range (same header row).</summary>
        public void Resize(Range Range)
        {
            var a = Range.A;
            if (a.R1 != Area.R1) throw new COMException("The header row must stay in the same place.");
            CarryFormatsDown(a.R2);
            Area = a;
            FillHeaders();
            Sheet.Workbook.Saved = false;
            Sheet.Changed();
        }

        public void Unlist() { Sheet.ListObjects.List.Remove(this); Sheet.Workbook.Saved = false; Sheet.Changed(); }
        public void Delete() { Range.Clear(); Unlist(); }

        /// <summary>Rows the table grows over, down to r2, take the number format and font colour of its columns' last row, as the host does.</summary>
        internal void CarryFormatsDown(int r2)
        {
            for (int c = Area.C1; c <= Area.C2 && r2 > Area.R2; c++)
            {
                var below = new Range(Sheet, new Area(Area.R2 + 1, c, r2, c));
                Sheet.Format(below, nameof(Cell.NumberFormat), Sheet.Look(Area.R2, c).NumberFormat);
                Sheet.Format(below, nameof(Cell.FontColor), Sheet.Look(Area.R2, c).FontColor);
            }
        }

        /// <summary>Empty header cells get "ColumnN", as the host does.</summary>
        internal void FillHeaders()
        {
            for (int c = Area.C1; c <= Area.C2; c++)
            {
                var cell = Sheet.Peek(Area.R1, c);
                if (cell?.Value == null && cell?.Formula == null) Sheet.SetEntry(Area.R1, c, "Column" + (c - Area.C1 + 1));
            }
        }
    }

    public class AutoFilter
    {
        /// <summary>
        /// ShowAllData does nothing in this stub; in Excel it clears the table's filter so that
        /// every row shows again.
        /// </summary>
        public void ShowAllData() { }
    }

    public class ListColumns : IEnumerable
    {
        private readonly ListObject _lo;
        internal ListColumns(ListObject lo) { _lo = lo; }
        public int Count => _lo.Area.Cols;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public ListColumn this[object Index] => get_Item(Index);
        public ListColumn get_Item(object Index) => Item(Index);
        public ListColumn Item(object Index)
        {
            if (Index is string s)
            {
                for (int c = _lo.Area.C1; c <= _lo.Area.C2; c++)
                    if (string.Equals(Convert.ToString(_lo.Sheet.GetValue(_lo.Area.R1, c)), s, StringComparison.OrdinalIgnoreCase))
                        return new ListColumn(_lo, c - _lo.Area.C1 + 1);
                throw new COMException("Subscript out of range");
            }
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > Count) throw new COMException("Subscript out of range");
            return new ListColumn(_lo, i);
        }
        public IEnumerator GetEnumerator() { for (int i = 1; i <= Count; i++) yield return new ListColumn(_lo, i); }

        /// <summary>Inserts a column at Position (1-based; at the end if missing), shifting the table's cells to the right.</summary>
        public ListColumn Add(object Position = null)
        {
            var a = _lo.Area;
            int pos = Microsoft.Office.Interop.Excel.Range.Missing(Position) ? a.Cols + 1 : Convert.ToInt32(Position);
            int col = a.C1 + pos - 1;
            var lo = _lo;
            lo.Sheet.ShiftCols(col, 1, a.R1, a.R2, new Range(lo.Sheet, new Area(a.R1, col, a.R2, col)));
            lo.Area = new Area(a.R1, a.C1, a.R2, a.C2 + 1);
            // a name not taken yet
            var names = new HashSet<string>(Enumerable.Range(lo.Area.C1, lo.Area.Cols).Select(c => Convert.ToString(lo.Sheet.GetValue(lo.Area.R1, c)) ?? ""), StringComparer.OrdinalIgnoreCase);
            int n = lo.Area.Cols; while (names.Contains("Column" + n)) n++;
            lo.Sheet.SetEntry(a.R1, col, "Column" + n);
            lo.Sheet.Changed();
            return new ListColumn(lo, pos);
        }
    }

    public class ListColumn
    {
        private readonly ListObject _lo;
        internal ListColumn(ListObject lo, int index) { _lo = lo; Index = index; }
        private int Col => _lo.Area.C1 + Index - 1;
        public int Index { get; }
        public string Name
        {
            get => Convert.ToString(_lo.Sheet.GetValue(_lo.Area.R1, Col));
            set { _lo.Sheet.SetEntry(_lo.Area.R1, Col, value); _lo.Sheet.Changed(); }
        }
        public dynamic Parent => _lo;
        public Range Range => new Range(_lo.Sheet, new Area(_lo.Area.R1, Col, _lo.Area.R2, Col));
        public Range DataBodyRange => _lo.Area.Rows > 1 ? new Range(_lo.Sheet, new Area(_lo.Area.R1 + 1, Col, _lo.Area.R2, Col)) : null;

        /// <summary>Removes the column from the table, shifting the cells on its right to the left.</summary>
        public void Delete()
        {
            var a = _lo.Area;
            int col = Col;
            var lo = _lo;
            lo.Sheet.ShiftCols(col, -1, a.R1, a.R2, new Range(lo.Sheet, new Area(a.R1, col, a.R2, col)));
            if (lo.Sheet.ListObjects.List.Contains(lo)) lo.Area = new Area(a.R1, a.C1, a.R2, a.C2 - 1);
        }
    }

    public class ListRows : IEnumerable
    {
        private readonly ListObject _lo;
        internal ListRows(ListObject lo) { _lo = lo; }
        public int Count => _lo.Area.Rows - 1;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public ListRow this[object Index] => Item(Index);
        /// <summary>
        /// Any number gives a row here, with no range check, while Excel throws for an index
        /// outside the table's rows.
        /// </summary>
        public ListRow Item(object Index) => new ListRow(_lo, Convert.ToInt32(Index));
        public IEnumerator GetEnumerator() { for (int i = 1; i <= Count; i++) yield return new ListRow(_lo, i); }

        /// <summary>Inserts a row at Position (1-based; at the end if missing), shifting the cells below the table's columns down.</summary>
        public ListRow Add(object Position = null, object AlwaysInsert = null)
        {
            // AlwaysInsert is ignored and the cells below the table's columns are always shifted
            // down, while Excel, with AlwaysInsert false, may take an empty row below the table
            // without shifting.
            var a = _lo.Area;
            int pos = Microsoft.Office.Interop.Excel.Range.Missing(Position) ? Count + 1 : Convert.ToInt32(Position);
            int row = a.R1 + pos;
            var lo = _lo;
            lo.Sheet.ShiftRows(row, 1, a.C1, a.C2, new Range(lo.Sheet, new Area(row, a.C1, row, a.C2)));
            if (lo.Area.R2 == a.R2) lo.Area = new Area(a.R1, a.C1, a.R2 + 1, a.C2);
            return new ListRow(lo, pos);
        }
    }

    public class ListRow
    {
        private readonly ListObject _lo;
        internal ListRow(ListObject lo, int index) { _lo = lo; Index = index; }
        public int Index { get; }
        public Range Range => new Range(_lo.Sheet, new Area(_lo.Area.R1 + Index, _lo.Area.C1, _lo.Area.R1 + Index, _lo.Area.C2));
        public void Delete()
        {
            var a = _lo.Area; int row = a.R1 + Index;
            _lo.Sheet.ShiftRows(row, -1, a.C1, a.C2, Range);
        }
    }
}
