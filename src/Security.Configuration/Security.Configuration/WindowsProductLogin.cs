/*
 * Creates the local Windows account before the SQL Server login that refers to it.
 */
using System;

namespace Security.Configuration
{
    public class WindowsProductLogin : ProductLogin
    {
        public WindowsProductLogin(string connectionString, ILoginConfiguration loginConfiguration, IDatabaseLogin databaseLogin) :
            base(connectionString, loginConfiguration, databaseLogin)
        {
            if (loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            // The configuration must be a WindowsLoginConfiguration; any other type throws
            // InvalidCastException.
            WindowsLoginConfiguration = (WindowsLoginConfiguration)loginConfiguration;
        }

        /// <summary>
        /// Defaults to a WindowsDatabaseLogin on the same connection string.
        /// </summary>
        public WindowsProductLogin(string connectionString, ILoginConfiguration loginConfiguration) :
            this(connectionString, loginConfiguration, new WindowsDatabaseLogin(connectionString, loginConfiguration))
        {
        }

        public WindowsLoginConfiguration WindowsLoginConfiguration { get; private set; }

        public override void Create()
        {
            // Order matters here: the Windows account is created before base.Create makes the
            // Windows login for it.
            if (WindowsAccount.IsRequired(WindowsLoginConfiguration))
            {
                WindowsAccount.Create(WindowsLoginConfiguration);
            }

            base.Create();
        }
    }
}
