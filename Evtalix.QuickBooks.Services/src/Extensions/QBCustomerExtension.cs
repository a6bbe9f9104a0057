/*
 * Splits a colon-separated customer path into a customer name and a chain of jobs attached to that
 * customer. The first segment becomes the customer's Name and FullName, and the second becomes the
 * root job. Each further segment becomes a child job, linked both ways through Parent and
 * ChildJob. ParseCustomerJobs parses the jobs, then the name, and returns the same customer object
 * it was given.
 */
using System;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;

namespace Evtalix.QuickBooks.Services.Extensions
{
    internal static class QBCustomerExtension
    {
        public static IQBCustomer ParseCustomerJobs(this IQBCustomer customer, string customerFullName)
        {   
            if (string.IsNullOrEmpty(customerFullName))
                throw new ArgumentNullException("customerFullName");

            // The jobs hold a reference to this same customer, so the rename on the next line is
            // also visible through them.
            ParseJob(customer, customerFullName);
            ParseCustomerName(customer, customerFullName);

            return customer;
        }
        
        public static void ParseJob(this IQBCustomer customer, string customerFullName)
        {
            if (string.IsNullOrEmpty(customerFullName))
                return;

            var jobNames = customerFullName.Split(':');
            // A path with no colon has no jobs, so customer.Job is left as it was rather than
            // cleared.
            if (jobNames.Length < 2)
                return;

            // Only the root job copies the customer's ListId; deeper jobs are created without one.
            var rootJob = new QBJob() 
            { 
                ListId = customer.ListId,
                Status = customer.Status, 
                Name = jobNames[1], 
                Customer = customer,
                FullName = string.Join(":", jobNames, 0, 2)
            };
            var lastParent = rootJob;
            for (int i = 2; i < jobNames.Length; i++)
            {
                var job = new QBJob
                          {
                              Name = jobNames[i], 
                              Parent = lastParent,
                              Customer = customer,
                              FullName =  string.Join(":", jobNames, 0 ,i + 1),
                              Status = customer.Status
                          };
                lastParent.ChildJob = job;
                lastParent = job;
            }

            // The customer points at the deepest job, not the root. For "C:J1:J2", Job is J2, J2's
            // Parent is J1, and J1's ChildJob is J2.
            customer.Job = lastParent;
        }

        public static void ParseCustomerName(this IQBCustomer customer, string customerFullName)
        {
            if (string.IsNullOrEmpty(customerFullName))
                return;
            var jobNames = customerFullName.Split(':');
            if (jobNames.Length == 0)
                return;
            // Name and FullName both get only the first segment, so "C:J1:J2" leaves the customer
            // as "C".
            customer.FullName = customer.Name = jobNames[0];
        }
    }
}
