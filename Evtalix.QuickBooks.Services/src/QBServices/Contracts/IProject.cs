/*
 * Describes a project entity with an id and name, linked to a customer and a description.
 */
namespace Evtalix.QuickBooks.Services.QBServices.Contracts {
    
    
    public interface IProject : IEntity {
        
        ICustomer Customer {
            get;
            set;
        }
        
        string Description {
            get;
            set;
        }
    }
}
