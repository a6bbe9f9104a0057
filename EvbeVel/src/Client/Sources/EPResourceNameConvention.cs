using System;

namespace EvbeVel.Client.Sources
{
    /// <summary>
    /// Gives the REST resource name of an entity type, from the type's name:
    /// a name that begins with "Current" or "Try" or ends with "Info" is one resource and stays as it is
    /// (CurrentUser, TryConnect, AccountInfo); any other name is a collection and takes its English plural:
    /// a consonant and "y" become "ies" (TimeEntry: TimeEntries), "s", "x", "z", "ch" and "sh" take "es",
    /// the rest take "s" (Role: Roles, User: Users, Task: Tasks).
    /// </summary>
    public class EPResourceNameConvention
    {
        public string GetResourceName(Type entityType)
        {
            var name = entityType.Name;
            if (name.StartsWith("Current") || name.StartsWith("Try") || name.EndsWith("Info"))
                return name;
            if (name.Length > 1 && name.EndsWith("y") && "aeiou".IndexOf(name[name.Length - 2]) < 0)
                return name.Substring(0, name.Length - 1) + "ies";
            if (name.EndsWith("s") || name.EndsWith("x") || name.EndsWith("z") || name.EndsWith("ch") || name.EndsWith("sh"))
                return name + "es";
            return name + "s";
        }
    }
}
