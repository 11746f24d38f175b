/*
 * Plain data holders for rows, lookup lists and the results of submit and query calls. DCR's
 * constructors either fill fresh defaults or copy another DCR into new lists. SubmitDataResponse
 * groups DCR lists under Guid keys, and ExecuteSQLQueryResponse pairs rows with column info. Only
 * DCR carries a Serializable attribute.
 */
namespace BrivaRel.GarvaNor {
    [System.Serializable]
    public class DCR {
        /// <summary>
        /// Each of the four flags I, M, D and IP is true only when its call to A returns nonzero. C
        /// and UCI start empty and K gets a new PrimaryKey, so none of these is null after
        /// construction.
        /// </summary>
        public DCR() {
            I = A.c32cf15de79819f109185b9d151747fe5.ca580859f3700fc6c91e01ba0dfbb0bca(560) != 0;
            M = A.c32cf15de79819f109185b9d151747fe5.ca580859f3700fc6c91e01ba0dfbb0bca(564) != 0;
            D = A.c32cf15de79819f109185b9d151747fe5.ca580859f3700fc6c91e01ba0dfbb0bca(568) != 0;
            this.C = new System.Collections.Generic.List<C>();
            UCI = new System.Collections.Generic.List<int>();
            K = new PrimaryKey();
            IP = A.c32cf15de79819f109185b9d151747fe5.ca580859f3700fc6c91e01ba0dfbb0bca(572) != 0;
        }
        /// <summary>
        /// Builds new lists instead of sharing the source's, so adding to or removing from either
        /// object's lists leaves the other's alone. Each element goes through C's copy constructor,
        /// and K goes through PrimaryKey's. A null source, or a source whose C or UCI is null,
        /// throws in this constructor.
        /// </summary>
        public DCR(DCR copyfromDCR) {
            I = copyfromDCR.I;
            M = copyfromDCR.M;
            D = copyfromDCR.D;
            this.C = new System.Collections.Generic.List<C>();
            foreach (C column in copyfromDCR.C) {
                this.C.Add(new C(column));
            }
            UCI = new System.Collections.Generic.List<int>();
            foreach (int columnIndex in copyfromDCR.UCI) {
                UCI.Add(columnIndex);
            }
            K = new PrimaryKey(copyfromDCR.K);
            IP = copyfromDCR.IP;
        }
        public bool I {
            get; set;
        }
        public bool M {
            get; set;
        }
        public bool D {
            get; set;
        }
        public System.Collections.Generic.List<C> C {
            get; set;
        }
        public System.Collections.Generic.List<int> UCI {
            get; set;
        }
        public PrimaryKey K {
            get; set;
        }
        public bool IP {
            get; set;
        }
    }
    public class DropDownListItem {
        public DropDownListItem() {
        }
        public string Text {
            get; set;
        }
        public int Value {
            get; set;
        }
    }
    /// <summary>
    /// Nothing is initialised here, so lstValues and lstTexts stay null until a caller assigns
    /// them.
    /// </summary>
    public class LookupValues {
        public LookupValues() {
        }
        public string LookupName {
            get; set;
        }
        public int AbsoluteColumnIndex {
            get; set;
        }
        public System.Collections.Generic.List<string> lstValues {
            get; set;
        }
        public System.Collections.Generic.List<string> lstTexts {
            get; set;
        }
    }
    public class SubmitDataResponse {
        /// <summary>
        /// All four collections start empty, so callers can add to them without null checks.
        /// </summary>
        public SubmitDataResponse() {
            dicConflictingDBRows = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<DCR>>();
            dicConflictingSpreadsheetRows = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<DCR>>();
            lstInsertedPrimaryKeys = new System.Collections.Generic.List<SSExportSetting>();
            lstDBColumnNames = new System.Collections.Generic.List<string>();
            lstSpreadsheetColumnNames = new System.Collections.Generic.List<string>();
            // Holds the local time at construction until a caller reassigns it.
            dtLastSaved = System.DateTime.Now;
        }
        /// <summary>
        /// Each Guid key maps to its own list of DCR rows.
        /// </summary>
        public System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<DCR>> dicConflictingDBRows {
            get; set;
        }
        public System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<DCR>> dicConflictingSpreadsheetRows {
            get; set;
        }
        public System.Collections.Generic.List<string> lstDBColumnNames {
            get; set;
        }
        public System.Collections.Generic.List<string> lstSpreadsheetColumnNames {
            get; set;
        }
        public System.Collections.Generic.List<SSExportSetting> lstInsertedPrimaryKeys {
            get; set;
        }
        public System.DateTime dtLastSaved {
            get; set;
        }
    }
    public class ExecuteSQLQueryResponse {
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public ExecuteSQLQueryResponse() {
            lstDataRows = new System.Collections.Generic.List<DCR>();
            lstColumns = new System.Collections.Generic.List<SSColumnInfo>();
        }
        public System.Collections.Generic.List<DCR> lstDataRows {
            get; set;
        }
        public System.Collections.Generic.List<SSColumnInfo> lstColumns {
            get; set;
        }
    }
}
