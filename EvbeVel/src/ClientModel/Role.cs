using System.Xml.Serialization;

namespace EasyProjects.ClientModel.Entities
{
    public class Role
    {
        [XmlElement("RoleId")]
        public int RoleID { get; set; }
        /// <summary>A <see cref="RoleInternalType"/> value for the built-in roles, none for roles made by the account.</summary>
        [XmlElement("InternalRoleId")]
        public int? InternalRoleID { get; set; }
    }
}
