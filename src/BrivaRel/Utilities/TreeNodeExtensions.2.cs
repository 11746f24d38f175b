/*
 * Recursively compares two WinForms tree nodes by name, text, expanded state, boolean tag and
 * their children in order.
 */
using System.Windows.Forms;

namespace BrivaRel.Utilities
{
    public static class TreeNodeExtensions
    {
        public static bool IsEqualTo(this TreeNode sourcetreeNode, TreeNode targetTreeNode, bool skipChildNodeCountCheck = false)
        {
            // Tags are compared only as bool?, so any non-bool tag reads as null, and a string tag
            // equals a missing one.
            if (sourcetreeNode.Name != targetTreeNode.Name
                || sourcetreeNode.Text != targetTreeNode.Text
                || sourcetreeNode.IsExpanded != targetTreeNode.IsExpanded
                || sourcetreeNode.Tag as bool? != targetTreeNode.Tag as bool?)
                return false;

            // Check Child Node Count
            if (!skipChildNodeCountCheck && sourcetreeNode.GetNodeCount(false) != targetTreeNode.GetNodeCount(false))
                return false;

            foreach (TreeNode childTreeNode in sourcetreeNode.Nodes)
            {
                // Needed when the count check was skipped, so indexing the target cannot go out of
                // range.
                if (childTreeNode.Index >= targetTreeNode.Nodes.Count)
                    return false;

                // Children are matched by position, not name, and passing true means only the top
                // call compares child counts.
                if (!childTreeNode.IsEqualTo(targetTreeNode.Nodes[childTreeNode.Index], true))
                    return false;
            }

            return true;
        }
    }
}
