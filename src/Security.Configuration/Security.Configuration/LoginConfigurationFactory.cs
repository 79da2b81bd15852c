/*
 * Turns an authentication type given as text into the matching configuration object, SQL or
 * Windows.
 */
using System;

namespace Security.Configuration
{
    public static class LoginConfigurationFactory
    {
        public static ILoginConfiguration Create(string databaseAuthenticationType, string name, string phrase, RoleMembership[] roleMemberships)
        {
            // Throws for text that is not an enum name. Case is ignored, so 'windows' selects the
            // Windows branch.
            DatabaseAuthenticationType authenticationType = ParseAuthenticationType(databaseAuthenticationType);
            switch (authenticationType)
            {
                case DatabaseAuthenticationType.Sql:
                    return new LoginConfiguration(name, phrase, roleMemberships);
                case DatabaseAuthenticationType.Windows:
                    // Only the basic Windows constructor is used here, so group, domain and
                    // description take their defaults.
                    return new WindowsLoginConfiguration(name, phrase, roleMemberships);
                default:
                    // Reached when Enum.TryParse accepts numeric text that has no defined member,
                    // such as '7'.
                    return null;
            }
        }

        private static DatabaseAuthenticationType ParseAuthenticationType(string authenticationTypeText)
        {
            DatabaseAuthenticationType authenticationType;
            if (Enum.TryParse<DatabaseAuthenticationType>(authenticationTypeText, ignoreCase: true, result: out authenticationType))
            {
                return authenticationType;
            }

            throw new ArgumentException(
                string.Format("Provided database authentication type text ('{0}') does not match DatabaseAuthenticationType enum value",
                authenticationTypeText),
                "authenticationTypeText");
        }
    }
}
