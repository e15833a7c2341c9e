/*
 * Platform contract that exposes a single call to close the application.
 */
namespace WelroTor
{
    public interface IMethods
    {
        void CloseApplication();
    }

}
