/*
 * Builds the same row that BindUsersData creates for an account user, ticked by default and
 * holding the employee GetMappingEmployee finds, so QBEmployees must already be loaded when it is
 * called.
 */
using Evtalix.Model;
using Evtalix.QuickBooks.App.Models;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.Users
{
    public partial class EPUsersStepViewModel
    {
        UserDataModel GetUserDataModel(User user)
        {
            return
                new UserDataModel()
                {
                    UserId = user.Id,
                    UserEmail = user.EMail,
                    UserName = user.Name,
                    RoleId = user.RoleId,
                    Checked = true,
                    Employee = GetMappingEmployee(user.Id)
                };
        }
    }
}
