  /*
   * Describes a task entity that belongs to a project and carries an optional description and
   * dates.
   */
  namespace Evtalix.QuickBooks.Services.QBServices.Contracts {
   using System;

   
   public interface ITask : IEntity {
       IProject Project {
           get;
           set;
       }

       /// <summary>
       /// Same type as the task itself, so tasks can nest into a tree.
       /// </summary>
       ITask Parent {
           get;
           set;
       }

       string Description {
           get;
           set;
       }

       DateTime? StartDate {
           get;
           set;
       }

       DateTime? EndDate {
           get;
           set;
       }
   }
}
