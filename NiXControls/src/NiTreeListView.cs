/*
 * A TreeView whose generated item containers are TreeListViewItem, with a column collection that
 * is created on first read.
 */
using System.Windows;
using System.Windows.Controls;

namespace NiXControls
{
    public class NiTreeListView : TreeView
    {
        static NiTreeListView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NiTreeListView), new FrameworkPropertyMetadata(typeof(NiTreeListView)));
        }

        // Methods
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each data item that is not already a TreeListViewItem gets a new TreeListViewItem as
            // its container.
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        // Properties
        public GridViewColumnCollection Columns
        {
            get
            {
                // The collection is created lazily and has no setter, so callers always get the
                // same non-null instance to add columns to.
                if (this._columns == null)
                {
                    this._columns = new GridViewColumnCollection();
                }
                return this._columns;
            }
        }

        // Fields
        private GridViewColumnCollection _columns;
    }


}
