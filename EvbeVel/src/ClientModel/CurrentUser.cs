using System.Xml.Serialization;

namespace EasyProjects.ClientModel.Entities
{
    /// <summary>The user whose credentials the request carries.</summary>
    public class CurrentUser
    {
        [XmlElement("RoleId")]
        public int RoleID { get; set; }
    }
}
