// Stand-in for SMO (Microsoft.SqlServer.Management.Smo/.Common) and the SQL Server it drives, which these
// machines can't run. The server's catalog is a text file named by the connection string's Data Source, one
// object a line, fields split by spaces: "database NAME", "role DATABASE NAME" and "serverrole NAME" say what
// exists; Create and AddMember append "login NAME TYPE PASSWORD", "user DATABASE NAME LOGIN",
// "member DATABASE ROLE MEMBER" and "servermember ROLE MEMBER".
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public ServerConnection(SqlConnection sqlConnection)
        {
            if (sqlConnection == null)
            {
                throw new ArgumentNullException("sqlConnection");
            }

            SqlConnectionObject = sqlConnection;
        }

        public SqlConnection SqlConnectionObject { get; private set; }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// Only two members here, where SMO's LoginType also has WindowsGroup, Certificate and
    /// AsymmetricKey, among others.
    /// </summary>
    public enum LoginType
    {
        WindowsUser,
        SqlLogin
    }

    public class Server
    {
        private readonly string _catalogPath;

        private readonly List<string[]> _catalog;

        public Server(ServerConnection serverConnection)
        {
            if (serverConnection == null)
            {
                throw new ArgumentNullException("serverConnection");
            }

            _catalogPath = serverConnection.SqlConnectionObject.DataSource;
            _catalog = File.ReadAllLines(_catalogPath)
                .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .ToList();

            Databases = new SmoCollection<Database>(this, name => new Database(this, name), "database");
            Logins = new SmoCollection<Login>(this, name => new Login(this, name), "login");
            Roles = new SmoCollection<ServerRole>(this, name => new ServerRole(this, name), "serverrole");
        }

        public SmoCollection<Database> Databases { get; private set; }

        public SmoCollection<Login> Logins { get; private set; }

        public SmoCollection<ServerRole> Roles { get; private set; }

        internal bool Contains(params string[] fields)
        {
            return _catalog.Any(line => line.Take(fields.Length).SequenceEqual(fields, StringComparer.OrdinalIgnoreCase));
        }

        internal void Add(params string[] fields)
        {
            File.AppendAllText(_catalogPath, string.Join(" ", fields) + Environment.NewLine);
            _catalog.Add(fields);
        }

        internal void AddOnce(params string[] fields)
        {
            if (!Contains(fields))
            {
                Add(fields);
            }
        }
    }

    public class SmoCollection<T> where T : class
    {
        private readonly Server _server;

        private readonly Func<string, T> _create;

        private readonly string[] _keyFields;

        internal SmoCollection(Server server, Func<string, T> create, params string[] keyFields)
        {
            _server = server;
            _create = create;
            _keyFields = keyFields;
        }

        public T this[string name]
        {
            // Builds a new object on every lookup, whereas SMO collections hand back the same
            // cached object for a name.
            get { return Contains(name) ? _create(name) : null; }
        }

        public bool Contains(string name)
        {
            return _server.Contains(_keyFields.Concat(new[] { name }).ToArray());
        }
    }

    public class Database
    {
        public Database(Server server, string name)
        {
            Parent = server;
            Name = name;
            Users = new SmoCollection<User>(server, userName => new User(this, userName), "user", name);
            Roles = new SmoCollection<DatabaseRole>(server, roleName => new DatabaseRole(this, roleName, true), "role", name);
        }

        public Server Parent { get; private set; }

        public string Name { get; private set; }

        public SmoCollection<User> Users { get; private set; }

        public SmoCollection<DatabaseRole> Roles { get; private set; }
    }

    public class Login
    {
        private readonly Server _server;

        public Login(Server server, string name)
        {
            _server = server;
            Name = name;
        }

        public string Name { get; private set; }

        public LoginType LoginType { get; set; }

        public void Create(string password)
        {
            if (_server.Logins.Contains(Name))
            {
                throw new InvalidOperationException(String.Format("The server principal '{0}' already exists.", Name));
            }

            _server.Add("login", Name, LoginType.ToString(), password);
        }
    }

    public class User
    {
        private readonly Database _database;

        public User(Database database, string name)
        {
            _database = database;
            Name = name;
        }

        public string Name { get; private set; }

        public string Login { get; set; }

        public void Create()
        {
            if (_database.Users.Contains(Name))
            {
                throw new InvalidOperationException(String.Format("User '{0}' already exists in database '{1}'.", Name, _database.Name));
            }

            _database.Parent.Add("user", _database.Name, Name, Login);
        }
    }

    public class DatabaseRole
    {
        private readonly Database _database;

        private readonly bool _existing;

        public DatabaseRole(Database database, string name) :
            this(database, name, false)
        {
        }

        internal DatabaseRole(Database database, string name, bool existing)
        {
            _database = database;
            _existing = existing;
            Name = name;
        }

        public string Name { get; private set; }

        public void AddMember(string memberName)
        {
            if (!_existing)
            {
                throw new InvalidOperationException(String.Format("Role '{0}' is being created, not fetched from the server: it takes no members.", Name));
            }

            _database.Parent.AddOnce("member", _database.Name, Name, memberName);
        }
    }

    public class ServerRole
    {
        private readonly Server _server;

        public ServerRole(Server server, string name)
        {
            _server = server;
            Name = name;
        }

        public string Name { get; private set; }

        public void AddMember(string memberName)
        {
            _server.AddOnce("servermember", Name, memberName);
        }
    }
}
