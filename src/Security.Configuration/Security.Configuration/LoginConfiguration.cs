/*
 * Holds the settings for a SQL Server login; WindowsLoginConfiguration extends it with Windows
 * account details.
 */
using System;

namespace Security.Configuration
{
    public class LoginConfiguration : ILoginConfiguration
    {
        public LoginConfiguration(string name, string phrase, DatabaseAuthenticationType authenticationType, RoleMembership[] roleMemberships)
        {
            // Name and phrase must be non-empty; an empty string also throws
            // ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrEmpty(phrase))
            {
                throw new ArgumentNullException("phrase");
            }

            Name = name;
            Phrase = phrase;
            AuthenticationType = authenticationType;
            // May be null; DatabaseLoginBase reads a null list as no roles.
            RoleMembership = roleMemberships;
        }

        /// <summary>
        /// The shorter overloads default to SQL authentication, and the two-argument one also
        /// defaults to no role memberships.
        /// </summary>
        public LoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships) :
            this(name, phrase, DatabaseAuthenticationType.Sql, roleMemberships)
        {
        }

        public LoginConfiguration(string name, string phrase) :
            this(name, phrase, DatabaseAuthenticationType.Sql, null)
        {
        }

        public DatabaseAuthenticationType AuthenticationType { get; private set; }

        public string Name { get; private set; }

        public string Phrase { get; private set; }

        public RoleMembership[] RoleMembership { get; private set; }
    }
}
