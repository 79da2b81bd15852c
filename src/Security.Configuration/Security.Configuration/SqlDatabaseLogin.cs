/*
 * Creates a SQL Server authenticated login named exactly Name and grants its roles.
 */
using Microsoft.SqlServer.Management.Smo;

namespace Security.Configuration
{
    public class SqlDatabaseLogin : DatabaseLoginBase
    {
        public SqlDatabaseLogin(string connectionString, ILoginConfiguration loginConfiguration) :
            base(connectionString, loginConfiguration)
        {
        }

        protected override Login Login
        {
            get
            {
                // A new, unsaved Login object is built on every read.
                return new Login(Server, Name)
                {
                    LoginType = LoginType
                };
            }
        }

        protected override LoginType LoginType
        {
            get { return LoginType.SqlLogin; }
        }

        protected override string FullyQualifiedName
        {
            // A SQL login name has no domain part, so the user name and login name match.
            get { return Name; }
        }

        public override void Create()
        {
            // An existing login keeps its password, but role membership is still applied.
            if (!Server.Logins.Contains(Name))
            {
                Login.Create(Phrase);    
            }

            AddRoleMembership();
        }
    }
}
