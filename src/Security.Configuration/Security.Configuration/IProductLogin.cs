/*
 * Entry point that ProductLoginHelper calls to set up a login.
 */
namespace Security.Configuration
{
    public interface IProductLogin
    {
        void Create();
    }
}
