/*
 * Wraps a database login behind IProductLogin. Its Create just delegates, and subclasses add steps
 * around that call.
 */
using System;

namespace Security.Configuration
{
    public class ProductLogin : IProductLogin
    {
        public ProductLogin(string connectionString, ILoginConfiguration loginConfiguration, IDatabaseLogin databaseLogin)
        {
            // The connection string is checked but not stored; it only feeds the default
            // SqlDatabaseLogin built by the shorter constructor.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            if (databaseLogin == null)
            {
                throw new ArgumentNullException("databaseLogin");
            }

            DatabaseLogin = databaseLogin;
            LoginConfiguration = loginConfiguration;
        }

        /// <summary>
        /// Pairs the configuration with a SQL Server login on the same connection string.
        /// </summary>
        public ProductLogin(string connectionString, ILoginConfiguration loginConfiguration) :
            this(connectionString, loginConfiguration, new SqlDatabaseLogin(connectionString, loginConfiguration))
        {
        }

        public IDatabaseLogin DatabaseLogin { get; private set; }

        public ILoginConfiguration LoginConfiguration { get; private set; }

        /// <summary>
        /// Virtual so that WindowsProductLogin can create the Windows account first.
        /// </summary>
        public virtual void Create()
        {
            DatabaseLogin.Create();
        }
    }
}
