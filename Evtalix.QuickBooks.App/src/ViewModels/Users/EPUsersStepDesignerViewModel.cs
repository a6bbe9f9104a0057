/*
 * Gives the view designer a users step with two fixed sample users, built through the
 * parameterless base constructor so that no connection, session or service is needed.
 */
using Evtalix.Model;
using ReactiveUI;

namespace Evtalix.QuickBooks.App.ViewModels.Users
{
    public class EPUsersStepDesignerViewModel : EPUsersStepViewModel
    {
        public EPUsersStepDesignerViewModel()
        {
            this.Users =
                new ReactiveCollection<User>
                {
                    new User { Name = "Sample User One", EMail = "user.one@mail.example", UserId = 1 },
                    new User { Name = "Sample User Two", EMail = "user.two@mail.example", UserId = 2 }
                };
        }
    }
}
