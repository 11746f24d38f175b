using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Raised by the filter tree after a node's check state (and its children's) has been set.
    /// </summary>
    public class OnAfterCheckCompletedEventArgs : System.EventArgs
    {
        public TreeNode CheckedTreeNode { get; set; }
    }

    /// <summary>
    /// Raised when the user selects other filter values. A handler sets Cancel to keep the
    /// previous selection.
    /// </summary>
    public class OnFilterSelectionChangedEventArgs : CancelEventArgs
    {
        public List<SSFilterSelectedValue> lstPreviouslySelectedFilterValues { get; set; }
        public List<SSFilterSelectedValue> lstSelectedFilterValues { get; set; }
        public string filterName { get; set; }
        public bool bRefreshDataForAllSheets { get; set; }
    }
}
