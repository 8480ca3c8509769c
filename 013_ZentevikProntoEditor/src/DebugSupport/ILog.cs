/*
 * Logging contract: plain error and info messages, plus format-string overloads taking arguments.
 */
namespace DebugSupport
{
    public interface ILog
    {
        void ShowError(string msg);

        void ShowInfo(string msg);

        void ShowError(string format, params object[] list);

        void ShowInfo(string format, params object[] list);
    }
}
