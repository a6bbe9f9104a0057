// Stand-in for Caliburn.Micro.Extras' message service: the app injects it and never calls a member of it.
namespace Caliburn.Micro.Extras
{
    public interface IMessageService
    {
    }

    public class MessageService : IMessageService
    {
    }
}
