using System.Windows;
using System.Windows.Controls;

namespace NiXControls
{
    /// <summary>
    /// A row of NiTreeListView. Its own children are rows of the same type, so every level shows
    /// its cells under the list's Columns.
    /// </summary>
    public class TreeListViewItem : TreeViewItem
    {
        static TreeListViewItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }
    }
}
