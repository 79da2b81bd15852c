/*
 * Chooses the product login class from the configuration's exact runtime type.
 */
using System;

namespace Security.Configuration
{
    public static class ProductLoginFactory
    {
        public static ProductLogin Create(string connectionString, ILoginConfiguration loginConfiguration)
        {
            // Types are compared exactly, so a subclass of either configuration falls through to
            // null. A null configuration throws here.
            Type loginConfigurationType = loginConfiguration.GetType();
            if (loginConfigurationType == typeof(LoginConfiguration))
            {
                return new ProductLogin(connectionString, loginConfiguration);
            }

            if (loginConfigurationType == typeof(WindowsLoginConfiguration))
            {
                return new WindowsProductLogin(connectionString, loginConfiguration);
            }

            return null;
        }
    }
}
