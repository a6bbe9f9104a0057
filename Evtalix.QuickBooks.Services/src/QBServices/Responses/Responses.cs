// Named by a using in Model/QBObject.cs; no type of it is used.
namespace Evtalix.QuickBooks.Services.QBServices.Responses
{
}
