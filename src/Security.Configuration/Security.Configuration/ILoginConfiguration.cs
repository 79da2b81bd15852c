/*
 * Settings read to build a login: its kind, name, secret phrase and role memberships.
 */
using System;

namespace Security.Configuration
{
    public interface ILoginConfiguration
    {
        DatabaseAuthenticationType AuthenticationType { get; }

        String Name { get; }

        String Phrase { get; }

        RoleMembership[] RoleMembership { get; }
    }
}
