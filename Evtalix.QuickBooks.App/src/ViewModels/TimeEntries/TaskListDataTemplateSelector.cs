/*
 * Chooses a grid cell template from the type of the row behind the cell. Customer, project, task
 * and time-entry group rows from EPTreeViewStepViewModel each map to one of four settable
 * templates. The checks run in that order and the first match wins. A row of any other type yields
 * null, and a matched template that was never set also returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using NullGuard;

namespace Evtalix.QuickBooks.App.ViewModels.TimeEntries
{
    public class TaskListDataTemplateSelector : DataTemplateSelector
    {
        public virtual DataTemplate CustomerCellDataTemplate { get; set; }

        public virtual DataTemplate ProjectCellDataTemplate { get; set; }

        public virtual DataTemplate TaskCellDataTemplate { get; set; }

        public virtual DataTemplate TimeCellDataTemplate { get; set; }

        [return: AllowNull]
        public override DataTemplate SelectTemplate([AllowNull] object item, [AllowNull] DependencyObject container)
        {
            if (item == null) { return null; }
            if (container == null) { return null; }

            // No item or container, a container that is not a FrameworkElement, or an item that is
            // not grid cell data, gets no template.
            var element = container as FrameworkElement;
            var cell = item as EditGridCellData;

            if (element != null && cell != null)
            {
                // A null Row fails every one of these type tests, so it falls through to the final
                // null.
                if (cell.RowData.Row is EPTreeViewStepViewModel.CustomerGroup)
                {
                    return CustomerCellDataTemplate;
                }
                if (cell.RowData.Row is EPTreeViewStepViewModel.ProjectGroup)
                {
                    return ProjectCellDataTemplate;                    
                }
                if (cell.RowData.Row is EPTreeViewStepViewModel.TaskGroup)
                {
                    return TaskCellDataTemplate;                    
                }
                if (cell.RowData.Row is EPTreeViewStepViewModel.TimeEntryGroup)
                {
                    return TimeCellDataTemplate;                    
                }
            }

            return null;
        }
    }
}
