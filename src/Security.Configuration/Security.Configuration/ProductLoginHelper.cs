/*
 * Builds and creates a login from plain text settings. Comma-separated databases, roles and server
 * roles become RoleMembership entries. The authentication type text picks the configuration class,
 * and ProductLoginFactory picks the product login, whose Create does the work.
 */
using System;
using System.Linq;

namespace Security.Configuration
{
    public class ProductLoginHelper
    {
        private const char DELIMITER = ',';

        public void CreateProductLoginWithServerRoles(
            string connectionString,
            string name,
            string phrase,
            string databaseAuthenticationType,
            string databases,
            string roles,
            string serverRoles)
        {
            RoleMembership[] roleMemberships = CreateRoleMemberships(databases, roles, serverRoles);
            ILoginConfiguration loginConfiguration = LoginConfigurationFactory.Create(databaseAuthenticationType, name, phrase, roleMemberships);
            IProductLogin productLogin = ProductLoginFactory.Create(connectionString, loginConfiguration);
            productLogin.Create();
        }

        public void CreateProductLogin(
            string connectionString,
            string name,
            string phrase,
            string databaseAuthenticationType,
            string databases,
            string roles)
        {
            // Passes no server roles, so only database role memberships are granted.
            CreateProductLoginWithServerRoles(connectionString, name, phrase, databaseAuthenticationType, databases, roles, null);
        }

        private static RoleMembership[] CreateRoleMemberships(string databasesText, string rolesText, string serverRolesText)
        {
            RoleMembership[] databaseRoleMemberships = CreateDatabaseRoleMemberships(databasesText, rolesText);
            RoleMembership[] serverRoleMemberships = CreateServerRoleMemberships(serverRolesText);

            // Database memberships come first, so database users are created before server roles
            // are granted.
            return databaseRoleMemberships.Concat(serverRoleMemberships).ToArray();
        }

        private static RoleMembership[] CreateServerRoleMemberships(string serverRolesText)
        {
            // Each server role gets a null database name, which AddRoleMembership treats as a
            // server role.
            String[] serverRoles = string.IsNullOrEmpty(serverRolesText) ? new string[]{} : serverRolesText.Split(DELIMITER);
            return serverRoles
                .Select(serverRole => new RoleMembership(serverRole, null))
                .ToArray();
        }

        private static RoleMembership[] CreateDatabaseRoleMemberships(string databasesText, string rolesText)
        {
            // At least one database is required, even when only server roles are wanted.
            if (string.IsNullOrEmpty(databasesText))
            {
                throw new ArgumentNullException("databasesText");
            }
            
            String[] databases = databasesText.Split(DELIMITER);
            String[] roles = string.IsNullOrEmpty(rolesText) ? new string[]{} : rolesText.Split(DELIMITER);

            // Every role is paired with every database: 'A,B' and 'r1,r2' give (r1,A), (r2,A),
            // (r1,B), (r2,B), and empty role text gives none. Entries are not trimmed, so spaces
            // after commas stay in the names.
            return databases
              .SelectMany(
                database => roles,
                (database, role) => new RoleMembership(role, database))
              .ToArray();
        }
    }
}
