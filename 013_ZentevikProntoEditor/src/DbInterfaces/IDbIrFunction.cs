/*
 * Database function contract for an IR code, its protection flag and its duration.
 */
namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public interface IDbIrFunction : IDbFunction
    {
        bool ProtectedCode { get; set; }
        string IrCode { get; set; }
        IrDuration IrDuration { get; set; }
    }
}
