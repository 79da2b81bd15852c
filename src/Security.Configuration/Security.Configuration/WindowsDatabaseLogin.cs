/*
 * Creates a Windows-authenticated SQL Server login in domain\name form and grants its roles
 * through the base class.
 */
using System;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;

namespace Security.Configuration
{
    public class WindowsDatabaseLogin : DatabaseLoginBase
    {
        private const string WINDOWS_LOGIN_FORMAT = @"{0}\{1}";

        private readonly string _domain;

        public WindowsDatabaseLogin(string connectionString, ILoginConfiguration loginConfiguration) :
            base(connectionString, loginConfiguration)
        {
            WindowsLoginConfiguration windowsLoginConfiguration = loginConfiguration as WindowsLoginConfiguration;
            // A plain configuration falls back to the machine name, which matches the default of
            // WindowsLoginConfiguration.Domain.
            _domain = windowsLoginConfiguration == null ? Environment.MachineName : windowsLoginConfiguration.Domain;
        }    
         
        public override void Create()
        {
            // Logins are looked up by the qualified name, so 'svc' is found as 'HOST\svc'.
            if (!Server.Logins.Contains(FullyQualifiedName))
            {
                Login.Create(Phrase);
            }

            AddRoleMembership();
        }

        protected override Login Login
        {
            get
            {
                return new Login(Server, FullyQualifiedName)
                {
                    LoginType = LoginType
                };
            }
        }

        protected override LoginType LoginType
        {
            get { return LoginType.WindowsUser; }
        }

        protected override string FullyQualifiedName
        {
            get
            {
                // For domain 'HOST' and Name 'svc' this yields 'HOST\svc'. The same value names
                // the login and backs the database user.
                return string.Format(WINDOWS_LOGIN_FORMAT, _domain, Name);
            }
        }
    }
}
