/*
 * Holds the argument type for filter-settings change events, which carries a filter list and a
 * show-all flag, and predicates that match designer filters or columns against the current UI
 * selection. Filter predicates compare a filter's ID with the Tag of the first selected grid row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        #region DataGridView controls and events
        // Create a delegate that invokes methods for the event.
        public delegate void OnFilterSettingsChangedEventHandler(object sender, OnFilterSettingsChangedEventArgs e);
      
        public class OnFilterSettingsChangedEventArgs : EventArgs
        {
            public List<SSDesignerFilter> lstFiltersSettings { get; set; }
            public bool bShowAllRows { get; set; }
        }

        private bool FilterIDMatch(SSDesignerFilter x)
        {
            // Both sides are compared as strings, so an ID of 7 matches a Tag of 7 or "7"; at
            // least one row must be selected.
            return x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString();
        }

        private bool SelectedColumnNameMatch(SSDesignerColumn x)
        {
            // Matches by database column name against the text of the combo's selected item, which
            // must be set.
            return x.DatabaseColumnInfo.DatabaseColumnName == comboColumnFilterColumn.SelectedItem.ToString();
        }

        private bool SelectedFilterIDMatch(SSDesignerFilter x)
        {
            return x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString();
        }

        private bool SelectedRowFilterMatch(SSDesignerFilter x)
        {
            return x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString();
        }

        private bool SelectedRowFilterIDMatch(SSDesignerFilter x)
        {
            return x.ID.ToString() == gvFilter.SelectedRows[0].Tag.ToString();
        }
        #endregion
    }
}
