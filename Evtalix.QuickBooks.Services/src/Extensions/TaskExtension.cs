/*
 * Walks a task's Parent chain up to its top task, both to build a colon-separated path and to find
 * the customer attached to the top task's Project.
 */
using System;
using Evtalix.QuickBooks.Services.QBServices.Contracts;

namespace Evtalix.QuickBooks.Services.Extensions
{
    public static class TaskExtension
    {
        public static string GetFullName(this ITask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            // A top task gives "Project:Task", or "Customer:Project:Task" when the project has a
            // customer. Each subtask appends ":Name" to its parent's path.
            return task.Parent == null ?
                                            (task.Project.Customer == null ?
                                                          string.Concat(task.Project.Name, ':', task.Name) :
                                                          string.Concat(task.Project.Customer.Name, ':', task.Project.Name, ':', task.Name)) :
                                          string.Concat(task.Parent.GetFullName(), ':', task.Name);
        }

        public static ICustomer GetCustomer(this ITask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            // Returns null when the top task's project has no customer.
            return task.Parent == null ? task.Project.Customer : task.Parent.GetCustomer();
        }
    }
}
