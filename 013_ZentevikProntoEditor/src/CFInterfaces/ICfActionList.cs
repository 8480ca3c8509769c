/*
 * Contract for an element that holds actions; they are read back as a Collection and added one
 * action at a time.
 */
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfActionList : ICfElement
    {
        void GetActions(out Collection<ICfAction> actions);

        void AddAction(ICfAction action);
    }
}
