/*
 * Creates a database login; ProductLogin delegates its Create to this.
 */
namespace Security.Configuration
{
    public interface IDatabaseLogin
    {
        void Create();
    }
}
