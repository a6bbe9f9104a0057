// The app's entities (Evtalix.Model) are what the client reads; this one names a resource the server lacks.
namespace Evtalix.Tests.EasyProjects.Entities
{
    public class Invoice
    {
    }
}
