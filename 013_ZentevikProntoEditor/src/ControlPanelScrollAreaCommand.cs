using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command class to support undo/redo of ControlPanel scroll area changes (top and bottom at once)
    /// </summary>
    public class ControlPanelScrollAreaCommand : ControlPanelSettingsCommand
    {
        /// <summary>Constructor</summary>
        public ControlPanelScrollAreaCommand(ControlPanelSettings controlPanelSettings, Point top, Point bottom)
            : base(controlPanelSettings, ControlPanelSettingsChangeEventArgs.ChangeFlags.ScrollAreaTop |
                ControlPanelSettingsChangeEventArgs.ChangeFlags.ScrollAreaBottom)
        {
            this.scrollAreaTop = top;
            this.scrollAreaBottom = bottom;
        }
    }
}
