/*
 * Puts a new model, fixed-IP setting and IP address on one extender and keeps the values it
 * replaced in its own fields, so the next call puts them back. Undo and Redo both call Execute, so
 * every call flips the extender between the two sets of values. Calls must therefore alternate
 * exactly as an undo stack runs them.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Changes the model and the IP address settings of an extender.
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class ExtenderPropertyCommand : Command
    {
        private Extender extender;
        private ExtenderModel model;
        private bool usesFixedIpAddress;
        private string ipAddress;

        public ExtenderPropertyCommand(Extender extender, ExtenderModel model, bool usesFixedIpAddress, string ipAddress)
        {
            this.extender = extender;
            this.model = model;
            this.usesFixedIpAddress = usesFixedIpAddress;
            this.ipAddress = ipAddress;
            this.description = Program.RM.GetString("CommandExtenderPropertyDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.extender = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.extender.SuppressNotifications = true;
            // All three old values are read before any new one is written. For example, with model
            // A stored in the command and B on the extender, after the call the extender has A and
            // the command holds B.
            ExtenderModel previousModel = this.extender.Model;
            bool previousUsesFixedIpAddress = this.extender.UsesFixedIpAddress;
            string previousIpAddress = this.extender.IpAddress;
            this.extender.Model = this.model;
            this.extender.UsesFixedIpAddress = this.usesFixedIpAddress;
            this.extender.IpAddress = this.ipAddress;
            this.model = previousModel;
            this.usesFixedIpAddress = previousUsesFixedIpAddress;
            this.ipAddress = previousIpAddress;
            // SuppressNotifications is cleared again before the single combined notice below is
            // sent.
            this.extender.SuppressNotifications = false;
            // The notice flags Model and IpAddress together, even when only one of them changed or
            // neither did.
            if (this.Notify)
            {
                ExtenderAttributeChangeEventArgs e = new ExtenderAttributeChangeEventArgs(ExtenderAttributeChangeEventArgs.ChangeFlags.Model | ExtenderAttributeChangeEventArgs.ChangeFlags.IpAddress);
                e.Initiator = initiator;
                this.extender.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
