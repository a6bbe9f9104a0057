/*
 * Numbers of built-in roles, matched against Role.InternalRoleID values.
 */
namespace EasyProjects.ClientModel.Entities
{
    public enum RoleInternalType
    {
        LimitedAccessUser = 3
    }
}
