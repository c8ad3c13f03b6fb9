/*
 * Declares a single parameterless Get method returning a string, for implementers to supply.
 */
namespace SelsaVik.Views
{
    public interface IBaseUrl
    {
        string Get();
    }
}
