namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Chooses the extender that sends the codes of a device (null for none).
    /// Each call swaps the stored and the current value, so it serves as execute, undo and redo.
    /// </summary>
    public class DeviceExtenderCommand : Command
    {
        private Device device;
        private Extender extender;

        public DeviceExtenderCommand(Device device, Extender extender)
        {
            this.device = device;
            this.extender = extender;
            this.description = Program.RM.GetString("CommandDeviceExtenderDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.device = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.device.SuppressNotifications = true;
            Extender previousExtender = this.device.Extender;
            this.device.Extender = this.extender;
            this.extender = previousExtender;
            this.device.SuppressNotifications = false;
            if (this.Notify)
            {
                DeviceAttributeChangeEventArgs e = new DeviceAttributeChangeEventArgs(DeviceAttributeChangeEventArgs.ChangeFlags.Extender);
                e.Initiator = initiator;
                this.device.Notify(e);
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
