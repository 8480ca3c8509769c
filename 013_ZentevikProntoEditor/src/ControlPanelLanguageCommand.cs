namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel language changes
    /// </summary>
    public class ControlPanelLanguageCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelLanguageCommand(ControlPanelSettings controlPanelSettings, ControlPanelLanguage value)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.Language)
        {
            this.language = value;
        }
    }
}
