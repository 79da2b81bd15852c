/*
 * Ensures that a local machine user account exists for a Windows login. If it is missing, the
 * account is created with the configured phrase as its password and added to the configured group.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace Security.Configuration
{
    public static class WindowsAccount
    {
        private static PrincipalContext MachinePrincipalContext
        {
            get
            {
                // A new machine context is created on every read.
                return new PrincipalContext(ContextType.Machine);
            }
        }

        public static bool IsRequired(WindowsLoginConfiguration loginConfiguration)
        {
            if (loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            // WindowsLoginConfiguration constructors always set Windows, so this is true for any
            // such instance.
            if (loginConfiguration.AuthenticationType == DatabaseAuthenticationType.Windows)
            {
                return true;
            }

            return false;
        }

        public static void Create(WindowsLoginConfiguration loginConfiguration)
        {
            if (loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }
            
            // An existing account is left untouched, including its password and group membership.
            if (UserPrincipal.FindByIdentity(MachinePrincipalContext, loginConfiguration.Name) == null)
            {
                UserPrincipal windowsUser = new UserPrincipal(MachinePrincipalContext);

                windowsUser.SetPassword(loginConfiguration.Phrase);
                windowsUser.DisplayName = loginConfiguration.Name;
                windowsUser.Name = loginConfiguration.Name;
                windowsUser.Description = loginConfiguration.Description;
                windowsUser.UserCannotChangePassword = true;
                windowsUser.PasswordNeverExpires = true;
                windowsUser.Save();

                // Group is looked up by name or SID string; by default it is the built-in Users
                // group SID.
                GroupPrincipal group = GroupPrincipal.FindByIdentity(MachinePrincipalContext, loginConfiguration.Group);
                group.Members.Add(windowsUser);
                group.Save();
            }
        }
    }
}
