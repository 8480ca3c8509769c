/*
 * Function contract for an IR code with its protection flag and duration.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfIrFunction : ICfFunction
    {
        bool ProtectedCode { get; set; }
        string IrCode { get; set; }
        IrDuration IrDuration { get; set; }
    }
}
