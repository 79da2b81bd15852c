/*
 * Describes one role to grant; a null or empty DatabaseName marks a server role.
 */
namespace Security.Configuration
{
    public class RoleMembership
    {
        public RoleMembership(string roleName, string databaseName)
        {
            RoleName = roleName;
            DatabaseName = databaseName;
        }

        public string RoleName { get; set; }

        public string DatabaseName { get; set; }
    }
}
