/*
 * Lists the two kinds of login the factories can build: SQL Server or Windows.
 */
namespace Security.Configuration
{
    public enum DatabaseAuthenticationType
    {
        Sql,
        Windows
    }
}
