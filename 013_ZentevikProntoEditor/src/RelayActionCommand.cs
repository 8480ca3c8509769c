/*
 * Changes a relay action's command, extender and port, or a subset of them, as one undoable step.
 * Each constructor records in change which attributes are swapped. Fields for the other attributes
 * are filled from the action but never applied. Execute builds the change event first and swaps
 * each flagged attribute with its stored value, so afterwards the field holds the previous value.
 * It then sends that same event. Undo and Redo re-run Execute, which swaps the values back and
 * forth.
 */
using System.ComponentModel;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.Dialogs;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Summary description for RelayActionCommand.
    /// </summary>
    public class RelayActionCommand : Command
    {
        private RelayAction action;
        /// <summary>
        /// Selects which attributes Execute swaps; the same flags go into the change event.
        /// </summary>
        private RelayActionAttributeChangeEventArgs.ChangeFlags change;

        protected RelayCommand relayCommand;
        protected Extender extender;
        protected ExtenderPort extenderPort;

        /// <summary>
        /// Changes only the relay command; extender and port are copied from the action but not
        /// applied.
        /// </summary>
        public RelayActionCommand(RelayAction action, RelayCommand command)
        {
            this.action = action;
            this.relayCommand = command;
            this.extender = action.Extender;
            this.extenderPort = action.ExtenderPort;
            this.change = RelayActionAttributeChangeEventArgs.ChangeFlags.RelayCommand;
            this.description = Program.RM.GetString("CommandRelayActionDescription");
        } 


        /// <summary>
        /// Changes only the port; the command and extender taken from the action are not applied.
        /// </summary>
        public RelayActionCommand(RelayAction action, ExtenderPort extenderport)
        {
            this.action = action;
            this.relayCommand = action.Command;
            this.extender = action.Extender;
            this.extenderPort = extenderport;
            this.change = RelayActionAttributeChangeEventArgs.ChangeFlags.Port;
            this.description = Program.RM.GetString("CommandRelayActionDescription");
        } 


        /// <summary>
        /// Changes extender and port together, so a port is never left pointing at the old
        /// extender.
        /// </summary>
        public RelayActionCommand(RelayAction action, Extender extender, ExtenderPort extenderport)
        {
            this.action = action;
            this.relayCommand = action.Command;
            this.extender = extender;
            this.extenderPort = extenderport;
            // The extender and the port given here are swapped together.
            this.change = RelayActionAttributeChangeEventArgs.ChangeFlags.Extender | RelayActionAttributeChangeEventArgs.ChangeFlags.Port;
            this.description = Program.RM.GetString("CommandRelayActionDescription");
        } 


        /// <summary>
        /// Changes the command, extender and port together in a single step.
        /// </summary>
        public RelayActionCommand(RelayAction action, RelayCommand command, Extender extender, ExtenderPort extenderport)
        {
            this.action = action;
            this.relayCommand = command;
            this.extender = extender;
            this.extenderPort = extenderport;
            // The command, extender and port are swapped together.
            this.change = RelayActionAttributeChangeEventArgs.ChangeFlags.RelayCommand | RelayActionAttributeChangeEventArgs.ChangeFlags.Extender | RelayActionAttributeChangeEventArgs.ChangeFlags.Port;
            this.description = Program.RM.GetString("CommandRelayActionDescription");
        } 

        // //////////////////// Dispose ///////////////////////////
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only the action and extender references are cleared.
                this.action = null;
                this.extender = null;

                base.Dispose(disposing);  //let our parent clean up
                this.disposed = true;
            }
        } 


        public override bool Execute(object initiator)
        {
            // The event is built before the swaps because its RelayCommandChanged, ExtenderChanged
            // and PortChanged values, taken from the flags, decide what gets swapped.
            RelayActionAttributeChangeEventArgs e = new RelayActionAttributeChangeEventArgs(this.change);
            this.action.SuppressNotifications = true;

            if (e.RelayCommandChanged)
            {
                // Example: the action has command A and the field holds B. Afterwards the action
                // has B and the field holds A, ready for Undo.
                RelayCommand previous = this.action.Command;
                this.action.Command = this.relayCommand;
                this.relayCommand = previous;
            }

            if (e.ExtenderChanged)
            {
                Extender previous = this.action.Extender;
                this.action.Extender = this.extender;
                this.extender = previous;

            }

            if (e.PortChanged)
            {
                ExtenderPort previous = this.action.ExtenderPort;
                this.action.ExtenderPort = this.extenderPort;
                this.extenderPort = previous;
            }

            this.action.SuppressNotifications = false;

            if (this.Notify)
            {
                // The event created at the start, with the same flags, is the one sent.
                e.Initiator = initiator;
                this.action.Notify(e);
            }

            return true;
        } 


        public override bool Undo()
        {
            // Swapping again restores every flagged attribute.
            return this.Execute(this);
        } 


        public override bool Redo()
        {
            return this.Execute(this);
        } 
    }
}
