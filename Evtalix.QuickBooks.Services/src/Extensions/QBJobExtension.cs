/*
 * Fills a job from a colon-separated customer:job path, adds any deeper segments as a linked chain
 * of child jobs, and can rebuild a path or find the top job from such a chain. ParseJob changes
 * the job it is given into the first-level job and returns the deepest job. GetMasterJob follows
 * Parent links back up to the top. A customer is created from the first segment only when the job
 * has none.
 */
using System;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;

namespace Evtalix.QuickBooks.Services.Extensions
{
    public static class QBJobExtension
    {
        public static IQBJob ParseJob(this IQBJob job, string customerFullName)
        {
            if (job == null)
                throw new ArgumentNullException("job");

            if (string.IsNullOrEmpty(customerFullName))
                throw new ArgumentNullException("customerFullName");

            var jobNames = customerFullName.Split(':');
            // A bare customer name carries no job, so the job is returned unchanged.
            if (jobNames.Length == 1)
                return job;

            job.Name = jobNames[1];
            job.FullName = string.Join(":", jobNames, 0, 2);
            // An existing Customer is kept even if its name differs from the first segment.
            if (job.Customer == null)
            {
                var customer = new QBCustomer() {Status = QBObjectStatus.Undefined};
                customer.ParseCustomerName(customerFullName);
                job.Customer = customer;
            }

            if (jobNames.Length == 2)
            {
                return job;
            }
            // Each child shares the given job's customer. For "C:J1:J2:J3", the given job becomes
            // J1 and J3 is returned, with J2 between them.
            IQBJob lastParent = job;
            for (int i = 2; i < jobNames.Length; i++)
            {
                var childJob = new QBJob()
                {
                    Name = jobNames[i],
                    Parent = lastParent,
                    Customer = job.Customer,
                    Status = QBObjectStatus.Undefined,
                    FullName = string.Join(":", jobNames, 0, i + 1),
                };

                lastParent.ChildJob = childJob;
                lastParent = childJob;
            }

            return lastParent;
        }

        /// <summary>
        /// A job flagged IsCustomerJob yields only CustomerName. Otherwise a top job is prefixed
        /// with its customer's name and a child job with its parent's path, as in "C:J1:J2".
        /// </summary>
        public static string GetCurrentJobFullName(this IQBJob job)
        {
            if (job == null)
                throw new ArgumentNullException("job");

            return job.IsCustomerJob ?
                job.CustomerName.Trim() :
                (job.Parent == null ? job.Customer.Name.Trim() : GetCurrentJobFullName(job.Parent)) + ':' + job.Name.Trim();
        }
        
        /// <summary>
        /// Returns the job itself when it has no parent.
        /// </summary>
        public static IQBJob GetMasterJob(this IQBJob job)
        {
            if (job == null)
                throw new ArgumentNullException("job");

            IQBJob lastParent = job;
            while (lastParent.Parent != null)
            {
                lastParent = lastParent.Parent;
            }

            return lastParent;
        }
    }
}
