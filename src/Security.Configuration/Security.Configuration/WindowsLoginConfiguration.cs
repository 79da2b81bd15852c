/*
 * Extends the login settings with the local account's description, domain and group, all fixed to
 * Windows authentication. The shorter constructors pass optional values as null, and the getters
 * fill them with defaults on first read. The description becomes Name, the domain becomes the
 * machine name, and the group becomes the built-in Users SID string. WindowsAccount reads
 * Description and Group; WindowsDatabaseLogin reads Domain.
 */
using System;
using System.Security.Principal;

namespace Security.Configuration
{
    public class WindowsLoginConfiguration : LoginConfiguration
    {
        private string _description;

        private string _domain;

        private string _group;

        /// <summary>
        /// Null or empty optional arguments all lead to the defaults in the getters below.
        /// </summary>
        public WindowsLoginConfiguration(
            string name,
            string phrase,
            RoleMembership[] roleMemberships,
            string group,
            string domain,
            string description) :
            base(name, phrase, DatabaseAuthenticationType.Windows, roleMemberships)
        {
            Description = description;
            Domain = domain;
            Group = group;
        }

        public WindowsLoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships, string group) :
            this(name, phrase, roleMemberships, group, null, null)
        {
        }

        public WindowsLoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships) :
            this(name, phrase, roleMemberships, null, null, null)
        {
        }

        public WindowsLoginConfiguration(string name, string phrase, string group) :
            this(name, phrase, null, group, null, null)
        {
        }

        public WindowsLoginConfiguration(string name, string phrase) :
            this(name, phrase, null, null, null, null)
        {
        }

        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    // The default is cached in the field, so later reads return the same value.
                    _description = Name;
                }

                return _description;
            }
            private set
            {
                _description = value;
            }
        }

        public string Domain
        {
            get
            {
                if (string.IsNullOrEmpty(_domain))
                {
                    // Used as the domain part of the login, so a local account maps to
                    // 'MACHINE\name'.
                    _domain = Environment.MachineName;
                }

                return _domain;
            }
            private set
            {
                _domain = value;
            }
        }

        public string Group
        {
            get
            {
                if (string.IsNullOrEmpty(_group))
                {
                    // This SID string, rather than a group name, is what WindowsAccount passes to
                    // the group lookup.
                    SecurityIdentifier usersSid =
                        new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    _group = usersSid.Value;
                }

                return _group;
            }
            private set
            {
                _group = value;
            }
        }
    }
}
