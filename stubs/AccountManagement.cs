// Stand-in for System.DirectoryServices.AccountManagement, which works on Windows only. It keeps the machine's
// local accounts in memory for the life of the process, starting with the built-in Users group.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine
    }

    public class PrincipalContext
    {
        /// <summary>
        /// Every PrincipalContext shares this one static list and the context argument of lookups
        /// is ignored, whereas the real library reads and writes the machine's account store.
        /// </summary>
        private static readonly List<Principal> _principals = new List<Principal>
        {
            new GroupPrincipal("Users", new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null))
        };

        public PrincipalContext(ContextType contextType)
        {
            ContextType = contextType;
        }

        public ContextType ContextType { get; private set; }

        /// <summary>
        /// Compares the password stored in memory, where the real method asks Windows to
        /// authenticate the credentials.
        /// </summary>
        public bool ValidateCredentials(string userName, string password)
        {
            UserPrincipal user = UserPrincipal.FindByIdentity(this, userName);
            return user != null && user.HasPassword(password);
        }

        internal static T Find<T>(string identityValue) where T : Principal
        {
            return _principals.OfType<T>().FirstOrDefault(principal =>
                string.Equals(principal.Name, identityValue, StringComparison.OrdinalIgnoreCase) ||
                (principal.Sid != null && principal.Sid.Value == identityValue));
        }

        internal static void Store(Principal principal)
        {
            if (!_principals.Contains(principal))
            {
                _principals.Add(principal);
            }
        }
    }

    public abstract class Principal
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public SecurityIdentifier Sid { get; protected set; }

        public void Save()
        {
            PrincipalContext.Store(this);
        }
    }

    public class UserPrincipal : Principal
    {
        private string _password;

        public UserPrincipal(PrincipalContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
        }

        public bool UserCannotChangePassword { get; set; }

        public bool PasswordNeverExpires { get; set; }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return PrincipalContext.Find<UserPrincipal>(identityValue);
        }

        public void SetPassword(string newPassword)
        {
            _password = newPassword;
        }

        internal bool HasPassword(string password)
        {
            return _password == password;
        }
    }

    public class GroupPrincipal : Principal
    {
        internal GroupPrincipal(string name, SecurityIdentifier sid)
        {
            Name = name;
            Sid = sid;
            Members = new Collection<Principal>();
        }

        public Collection<Principal> Members { get; private set; }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return PrincipalContext.Find<GroupPrincipal>(identityValue);
        }
    }
}
