using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Configuration.Tests
{
    public class ProductLoginHelperTests : IDisposable
    {
        /// <summary>
        /// Every seed line ends with a newline, so counting '\n' gives the eight seed lines that
        /// Added skips; db_owner and sysadmin are left out so the theory below can expect failures
        /// for them.
        /// </summary>
        private const string Catalog = "database Sales\nrole Sales db_datareader\nrole Sales db_datawriter\n" +
            "database Hr\nrole Hr db_datareader\nrole Hr db_datawriter\nserverrole dbcreator\nserverrole securityadmin\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary file,
        /// which the constructor then overwrites with the seed.
        /// </summary>
        private readonly string _catalogPath = Path.GetTempFileName();

        private readonly ProductLoginHelper _helper = new ProductLoginHelper();

        public ProductLoginHelperTests()
        {
            File.WriteAllText(_catalogPath, Catalog);
        }

        public void Dispose()
        {
            File.Delete(_catalogPath);
        }

        private string ConnectionString
        {
            get { return "Data Source=" + _catalogPath; }
        }

        private string[] Added
        {
            // The lines appended after the eight seed lines, in the order they were written.
            get { return File.ReadAllLines(_catalogPath).Skip(Catalog.Count(c => c == '\n')).ToArray(); }
        }

        /// <summary>
        /// Builds the expected lines for one user per database, Sales before Hr, each followed by
        /// its reader and writer memberships; user and login differ for Windows logins, where the
        /// login is machine-qualified.
        /// </summary>
        private static string[] UsersAndMembers(string user, string login)
        {
            return new[]
            {
                "user Sales " + user + " " + login, "member Sales db_datareader " + user, "member Sales db_datawriter " + user,
                "user Hr " + user + " " + login, "member Hr db_datareader " + user, "member Hr db_datawriter " + user
            };
        }

        [Fact]
        public void SqlLoginGetsUsersAndRolesInEachDatabase()
        {
            _helper.CreateProductLogin(ConnectionString, "alice", "secret", "Sql", "Sales,Hr", "db_datareader,db_datawriter");

            // For a SQL login the database user and the login share one name, and the password
            // appears on the login line.
            Assert.Equal(new[] { "login alice SqlLogin secret" }.Concat(UsersAndMembers("alice", "alice")), Added);
        }

        [Fact]
        public void SqlLoginWithoutRolesGetsNoDatabaseMemberships()
        {
            _helper.CreateProductLogin(ConnectionString, "gina", "secret", "Sql", "Sales,Hr", null);

            // With null roles, not even database users are expected, only the login line.
            Assert.Equal(new[] { "login gina SqlLogin secret" }, Added);
        }

        [Fact]
        public void SqlLoginAlsoJoinsEachServerRole()
        {
            _helper.CreateProductLoginWithServerRoles(ConnectionString, "bob", "secret", "Sql", "Sales,Hr", "db_datareader,db_datawriter", "dbcreator,securityadmin");

            // Server role memberships are expected after all database lines.
            Assert.Equal(new[] { "login bob SqlLogin secret" }.Concat(UsersAndMembers("bob", "bob"))
                .Concat(new[] { "servermember dbcreator bob", "servermember securityadmin bob" }), Added);
        }

        [Fact]
        public void WindowsLoginFirstCreatesTheLocalAccountInUsers()
        {
            // With no domain configured, the Windows login is expected to be qualified with the
            // machine name.
            string login = Environment.MachineName + @"\carol";

            // The lowercase "windows" is expected to be accepted like "Windows".
            _helper.CreateProductLoginWithServerRoles(ConnectionString, "carol", "s3cret", "windows", "Sales,Hr", "db_datareader,db_datawriter", "dbcreator");

            PrincipalContext machine = new PrincipalContext(ContextType.Machine);
            UserPrincipal account = UserPrincipal.FindByIdentity(machine, "carol");
            Assert.True(machine.ValidateCredentials("carol", "s3cret"));
            Assert.Equal("carol", account.DisplayName);
            Assert.Equal("carol", account.Description);
            Assert.True(account.UserCannotChangePassword);
            Assert.True(account.PasswordNeverExpires);
            Assert.Contains(account, GroupPrincipal.FindByIdentity(machine, "Users").Members);
            // The database user keeps the bare name, while the login and its server membership use
            // the qualified name.
            Assert.Equal(new[] { "login " + login + " WindowsUser s3cret" }.Concat(UsersAndMembers("carol", login))
                .Concat(new[] { "servermember dbcreator " + login }), Added);
        }

        [Fact]
        public void WindowsLoginKeepsTheConfiguredDomainAndDescription()
        {
            // A membership with a database is written as a database role, and one with a null
            // database as a server role.
            WindowsLoginConfiguration configuration = new WindowsLoginConfiguration("hank", "secret",
                new[] { new RoleMembership("db_datareader", "Sales"), new RoleMembership("dbcreator", null) }, "Users", "CORP", "Product account");

            ProductLoginFactory.Create(ConnectionString, configuration).Create();

            // Only Sales gets a user, because it is the only database named in the memberships;
            // CORP replaces the machine name.
            Assert.Equal(new[] { @"login CORP\hank WindowsUser secret", @"user Sales hank CORP\hank", "member Sales db_datareader hank",
                @"servermember dbcreator CORP\hank" }, Added);
            Assert.Equal("Product account", UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), "hank").Description);
        }

        /// <summary>
        /// From top to bottom, the rows cover an unknown type, an empty database list, a database
        /// missing from the catalog, a database role missing from it and a server role missing from
        /// it.
        /// </summary>
        [Theory]
        [InlineData("Oracle", "Sales", "db_datareader", null, typeof(ArgumentException))]
        [InlineData("Sql", "", "db_datareader", null, typeof(ArgumentNullException))]
        [InlineData("Sql", "Sales,Missing", "db_datareader", null, typeof(InvalidOperationException))]
        [InlineData("Sql", "Sales", "db_owner", null, typeof(InvalidOperationException))]
        [InlineData("Sql", "Sales", "db_datareader", "sysadmin", typeof(InvalidOperationException))]
        public void MistakesEndInTheirOwnExceptions(string type, string databases, string roles, string serverRoles, Type expected)
        {
            // Assert.Throws with a Type requires that exact type, so an ArgumentNullException
            // would not satisfy the ArgumentException row.
            Assert.Throws(expected, () => _helper.CreateProductLoginWithServerRoles(ConnectionString, "erin", "secret", type, databases, roles, serverRoles));
        }

        [Theory]
        [InlineData("Sql", "dave")]
        [InlineData("Windows", "frank")]
        public void RunningAgainCreatesNothingTwice(string type, string name)
        {
            _helper.CreateProductLoginWithServerRoles(ConnectionString, name, "secret", type, "Sales,Hr", "db_datareader", "dbcreator");
            string[] once = Added;

            _helper.CreateProductLoginWithServerRoles(ConnectionString, name, "secret", type, "Sales,Hr", "db_datareader", "dbcreator");

            // The second run must append nothing beyond what the first run wrote.
            Assert.Equal(once, Added);
        }
    }
}
