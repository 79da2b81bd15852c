/*
 * Command-line entry point that hands six or seven arguments to ProductLoginHelper, passing null
 * when the optional server roles are absent.
 */
using System;
using Security.Configuration;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: Example.exe CONNECTION NAME PHRASE TYPE DATABASES ROLES [SERVERROLES]");
                // Exit code 2 means too few arguments; 0 is returned only after the helper returns
                // without throwing.
                return 2;
            }

            new ProductLoginHelper().CreateProductLoginWithServerRoles(
                args[0], args[1], args[2], args[3], args[4], args[5], args.Length > 6 ? args[6] : null);
            Console.WriteLine("Created {0} login '{1}' with its users and roles.", args[3], args[1]);
            return 0;
        }
    }
}
