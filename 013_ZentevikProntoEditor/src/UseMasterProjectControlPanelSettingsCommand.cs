namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Switches a project's control panel settings between its own values and those of the
    /// master project (solution). Each call toggles the flag, so it serves as execute, undo and redo.
    /// </summary>
    public class UseMasterProjectControlPanelSettingsCommand : Command
    {
        private ControlPanelSettings settings;

        public UseMasterProjectControlPanelSettingsCommand(ControlPanelSettings settings)
        {
            this.settings = settings;
            this.description = Program.RM.GetString("CommandControlPanelSettingsDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.settings = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.settings.InheritFromSolution = !this.settings.InheritFromSolution;
            if (this.Notify)
            {
                ControlPanelSettingsChangeEventArgs e = new ControlPanelSettingsChangeEventArgs(
                    ControlPanelSettingsChangeEventArgs.ChangeFlags.InheritFromSolution);
                e.Initiator = initiator;
                this.settings.Notify(e);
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
