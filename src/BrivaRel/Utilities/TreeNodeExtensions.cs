/*
 * Checks whether two Windows Forms tree nodes match, comparing name, text, expanded state and tag,
 * then recursing into children. A tag is compared as a nullable bool. A tag holding a list of
 * SSFilterRowGroup is compared entry by entry. Children are paired by position.
 */
using BrivaRel.GarvaNor;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrivaRel.Utilities
{
    public static class TreeNodeExtensions
    {
        /// <summary>
        /// Compares two nodes recursively.
        /// </summary>
        public static bool IsEqualTo(this TreeNode sourcetreeNode, TreeNode targetTreeNode, bool skipChildNodeCountCheck = false)
        {
            // A tag that is not a bool reads as null here, so two such tags pass this test. The
            // type test then requires both tags or neither to be row-group lists.
            if (sourcetreeNode.Name != targetTreeNode.Name || sourcetreeNode.Text != targetTreeNode.Text
                || sourcetreeNode.IsExpanded != targetTreeNode.IsExpanded
                || (sourcetreeNode.Tag as bool?) != (targetTreeNode.Tag as bool?)
                || sourcetreeNode.Tag is List<SSFilterRowGroup> != targetTreeNode.Tag is List<SSFilterRowGroup>)
            {
                return false;
            }
            else if (sourcetreeNode.Tag is List<SSFilterRowGroup>)
            {
                var sourceRowGroups = (List<SSFilterRowGroup>)sourcetreeNode.Tag;
                var targetRowGroups = (List<SSFilterRowGroup>)targetTreeNode.Tag;
                if (sourceRowGroups.Count != targetRowGroups.Count)
                {
                    return false;
                }
                else
                {
                    foreach (var sourceRowGroup in sourceRowGroups)
                    {
                        // Each source group only needs some target group with equal fields, so the
                        // order of the two lists does not matter.
                        if (!targetRowGroups.Any(x => x.GroupNumber == sourceRowGroup.GroupNumber
                        && x.GroupValue == sourceRowGroup.GroupValue
                        && x.GroupText == sourceRowGroup.GroupText
                        && x.GroupExpanded == sourceRowGroup.GroupExpanded))
                        {
                            return false;
                        }
                    }
                }
            }
            if (!skipChildNodeCountCheck)
            {
                // GetNodeCount(true) counts all descendants, not just direct children.
                if (sourcetreeNode.GetNodeCount(true) != targetTreeNode.GetNodeCount(true))
                {
                    return false;
                }
            }
            foreach (TreeNode item in sourcetreeNode.Nodes)
            {
                // This call uses the default argument, so the count check runs at every level
                // below the top.
                if (!IsEqualTo(item, targetTreeNode.Nodes[item.Index]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
