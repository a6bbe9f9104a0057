namespace EasyProjects.ClientModel.Entities
{
    /// <summary>Posted to check the credentials; it carries nothing.</summary>
    public class TryConnect
    {
    }
}
