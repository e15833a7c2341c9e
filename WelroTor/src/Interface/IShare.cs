/*
 * Platform contract for sharing a URL with a type string, asynchronously.
 */
namespace WelroTor.Interface
{
    public interface IShare
    {
        System.Threading.Tasks.Task Share(string url, string type);
    }
}
