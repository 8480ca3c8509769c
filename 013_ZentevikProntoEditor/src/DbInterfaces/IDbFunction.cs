/*
 * Contract for a database function: type, name and sync state, out-of-sync reasons that can be
 * set, reset and turned into text, and a NameChanged event.
 */
using System;

namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public interface IDbFunction
    {
        FunctionType Type { get; }
        string Name { get; set; }
        bool SyncedWithMyDb { get; }
        string ValidityReason { get; }
        string GetValidityReason(Function.ReasonForOutOfSync reason);
        void SetReason(Function.ReasonForOutOfSync more);
        void ResetReason(Function.ReasonForOutOfSync less);

        event EventHandler<Zentevik.Pronto.Editor.FunctionNameEventArgs> NameChanged;
    }
}
