using System.Linq;
using System.Windows.Forms;

namespace BrivaRel
{
    /// <summary>
    /// The tree of the import filters. With CheckBoxesTriState, and in single select (no check boxes), checking a node checks
    /// or clears all nodes below it, and a node stays checked while any node below it is checked
    /// (partly checked), so the checked values are found by going down the checked nodes.
    /// OnAfterCheckComleted is raised once per check, after the nodes above and below follow it.
    /// </summary>
    public class TriStateTreeView : TreeView
    {
        public event OnAfterCheckCompletedEventHandler OnAfterCheckComleted;

        public bool EnableMultiSelectTreeFilters { get; set; }

        public bool CheckBoxesTriState { get; set; }

        /// <summary>
        /// Whether the last click was on a node's check box, image or text (not on its +/- button).
        /// </summary>
        public bool NodeAreaClicked { get; private set; }

        /// <summary>
        /// Set to have the next check change cancelled.
        /// </summary>
        public bool PreventNextCheckFromCode { get; set; }

        private bool _bUpdatingRelatedNodes;

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            NodeAreaClicked = (HitTest(e.Location).Location & (TreeViewHitTestLocations.StateImage | TreeViewHitTestLocations.Image | TreeViewHitTestLocations.Label)) != 0;
            base.OnNodeMouseClick(e);
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            if (!_bUpdatingRelatedNodes && PreventNextCheckFromCode)
            {
                PreventNextCheckFromCode = false;
                e.Cancel = true;
                return;
            }
            base.OnBeforeCheck(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (_bUpdatingRelatedNodes)
            {
                return;
            }

            if (CheckBoxesTriState || !EnableMultiSelectTreeFilters)
            {
                _bUpdatingRelatedNodes = true;
                SetChildNodesChecked(e.Node, e.Node.Checked);
                for (TreeNode objParentNode = e.Node.Parent; objParentNode != null; objParentNode = objParentNode.Parent)
                {
                    objParentNode.Checked = objParentNode.Nodes.Cast<TreeNode>().Any(x => x.Checked);
                }
                _bUpdatingRelatedNodes = false;
            }

            OnAfterCheckComleted?.Invoke(this, new OnAfterCheckCompletedEventArgs { CheckedTreeNode = e.Node });
        }

        private static void SetChildNodesChecked(TreeNode objNode, bool bChecked)
        {
            foreach (TreeNode objChildNode in objNode.Nodes)
            {
                objChildNode.Checked = bChecked;
                SetChildNodesChecked(objChildNode, bChecked);
            }
        }
    }
}
