using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using GroupRow = Evtalix.QuickBooks.App.ViewModels.TimeEntries.EPTreeViewStepViewModel.GroupRow;

namespace Evtalix.QuickBooks.App.Views.TimeEntries
{
    public partial class EPTreeViewStepView
    {
        private bool _settingChilds;

        public EPTreeViewStepView()
        {
            InitializeComponent();
            // The rows check recursively, as a tri-state tree does; each load binds new rows.
            DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(TreeView))
                .AddValueChanged(TaskTree, (sender, e) => Watch(TaskTree.ItemsSource as IEnumerable<GroupRow>, null));
        }

        private void Watch(IEnumerable<GroupRow> rows, GroupRow parent)
        {
            foreach (var row in rows ?? Enumerable.Empty<GroupRow>())
            {
                row.PropertyChanged += (sender, e) => { if (e.PropertyName == "Selected") OnSelectedChanged(row, parent); };
                Watch(row.Childs, row);
            }
        }

        // A ticked or unticked row sets every row under it; a parent shows its children's value
        // when they agree and mixed (null) when they differ.
        private void OnSelectedChanged(GroupRow row, GroupRow parent)
        {
            if (_settingChilds)
                return;

            if (row.Selected != null)
            {
                _settingChilds = true;
                row.AllChilds.ForEach(child => child.Selected = row.Selected);
                _settingChilds = false;
            }
            if (parent != null)
            {
                var states = parent.Childs.Select(child => child.Selected).Distinct().ToList();
                parent.Selected = states.Count == 1 ? states[0] : null;
            }
        }
    }
}
