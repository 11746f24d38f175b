/*
 * Records one change of designer columns: its kind, the Excel column's index before and after, how
 * many pivot columns changed, and the indexes of added and deleted columns. A new object stands
 * for no change, with every index 0.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// One change of the designer's columns that the sheet's Excel table has to follow
    /// (Designer.GenerateImportAndExportFromDesignSetting reads it).
    /// </summary>
    public class SSExcelTableChanges
    {
        public enum ColumnChangeType
        {
            None,
            ColumnRenamed,
            ColumnAdded,
            ColumnRemoved,
            ColumnSetReadOnly,
            ColumnSetEditable,
            KeyColumnChanged,
            ReadOnlyColumnsChanged,
            ColumnTypeChanged,
            AllColumnsReadOnly,
            ColumnMoved,
            LookupRemoved,
            ConflictDetectionColumnChanged,
            PivotColumnsAdded,
            PivotColumnsRemoved,
            ColumnContentCleared,
            ColumnsAddedAndRemoved
        }

        public SSExcelTableChanges()
        {
            ColumnChange = ColumnChangeType.None;
            CurrentExcelColumnIndex = 0;
            NewExcelColumnIndex = 0;
            PivotColumnsChangeCount = 0;
            AddedColumnsIndexes = new List<int>();
            DeletedColumnsIndexes = new List<int>();
        }

        public ColumnChangeType ColumnChange { get; set; }

        public int CurrentExcelColumnIndex { get; set; }

        public int NewExcelColumnIndex { get; set; }

        public int PivotColumnsChangeCount { get; set; }

        /// <summary>
        /// Both index lists start empty rather than null, so readers can loop over them without a
        /// null check.
        /// </summary>
        public List<int> AddedColumnsIndexes { get; set; }

        public List<int> DeletedColumnsIndexes { get; set; }
    }
}
