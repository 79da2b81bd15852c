/*
 * Creates a SQL Server login through SMO and grants it the configured roles. A subclass's Create
 * makes the login if it is absent, then calls AddRoleMembership, which walks the RoleMembership
 * list. An entry with a database name gets a database user mapped to the login and is added to
 * that database role. An entry without a database name is treated as a server role. The Server
 * connection is opened lazily and shared by every step, and subclasses supply the login name
 * format through FullyQualifiedName.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace Security.Configuration
{
    public abstract class DatabaseLoginBase : IDatabaseLogin
    {
        private readonly String _connectionString;

        /// <summary>
        /// Built on the first read of Server and kept for the life of the object.
        /// </summary>
        private Server _server;

        private RoleMembership[] _roleMembership;

        protected DatabaseLoginBase(string connectionString, ILoginConfiguration loginConfiguration)
        {
            // Only the configuration is checked here; the connection string is stored as given.
            if (loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            _connectionString = connectionString;

            Name = loginConfiguration.Name;
            Phrase = loginConfiguration.Phrase;
            RoleMembership = loginConfiguration.RoleMembership;
        }

        protected Server Server
        {
            get
            {
                if (_server == null)
                {
                    ServerConnection serverConnection = new ServerConnection(new SqlConnection(_connectionString));
                    _server = new Server(serverConnection);
                }

                return _server;
            }
        }

        protected string Name { get; private set; }

        protected string Phrase { get; private set; }

        protected RoleMembership[] RoleMembership
        {
            get
            {
                // A null membership list from the configuration reads as empty, so
                // AddRoleMembership then adds no roles.
                if (_roleMembership == null)
                {
                    _roleMembership = new RoleMembership[] {};
                }

                return _roleMembership;
            }
            
            set
            {
                _roleMembership = value;
            }
        }

        protected void AddRoleMembership()
        {
            // Every named database is checked before any change is made, so a missing database
            // fails without creating users. The empty-role-name check below runs per entry, after
            // earlier entries have already been applied.
            if (RoleMembership.Where(r => !string.IsNullOrEmpty(r.DatabaseName)).Any(role => !Server.Databases.Contains(role.DatabaseName)))
            {
                throw new InvalidOperationException("Database name specified within role(s) collection does not exist.");
            }

            foreach (RoleMembership r in RoleMembership)
            {
                if (string.IsNullOrEmpty(r.RoleName))
                {
                    throw new ArgumentNullException("RoleName");
                }

                // Only entries with an empty database name reach the server-role branch, since
                // named databases were verified above.
                Database database = string.IsNullOrEmpty(r.DatabaseName) ? null : Server.Databases[r.DatabaseName];
                if (database == null)
                {
                    // Assume server role
                    AddServerRoleMember(r.RoleName);
                    continue;
                }

                // The database user must exist before it can be added to a role.
                CreateDatabaseUser(database);
                AddDatabaseRoleMember(database, r.RoleName);
            }
        }

        protected abstract string FullyQualifiedName { get; }

        private void CreateDatabaseUser(Database database)
        {
            // The user is named Name but mapped to FullyQualifiedName, so for a Windows login the
            // user 'svc' maps to 'HOST\svc'. An existing user is left as is.
            if (!database.Users.Contains(Name))
            {
                User databaseUser = new User(database, Name)
                {
                    Login = FullyQualifiedName
                };

                databaseUser.Create();
            }
        }

        private void AddDatabaseRoleMember(Database database, string roleName)
        {
            if (!database.Roles.Contains(roleName))
            {
                throw new InvalidOperationException(String.Format("Specified Role name does not exist: '{0}'.", roleName));
            }

            DatabaseRole role = database.Roles[roleName];
            // Database roles take the database user name, while server roles below take the login
            // name.
            role.AddMember(Name);
        }

        private void AddServerRoleMember(string serverRoleName)
        {
            if (!Server.Roles.Contains(serverRoleName))
            {
                throw new InvalidOperationException(String.Format("Specified Server Role name does not exist: '{0}'.", serverRoleName));
            }

            ServerRole serverRole = Server.Roles[serverRoleName];
            serverRole.AddMember(FullyQualifiedName);
        }

        protected abstract Login Login { get; }

        protected abstract LoginType LoginType { get; }

        public abstract void Create();
    }
}
