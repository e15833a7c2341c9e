/*
 * Platform contract that plays a beep and returns a boolean.
 */
namespace WelroTor.Services
{
    public interface IAudioPlayerService
    {
        bool PlayBeep();
    }
}
