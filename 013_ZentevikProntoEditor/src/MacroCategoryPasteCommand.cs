namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Pastes a macro category after a reference category (at the end when there is none): the insert under the paste's own description.
    /// </summary>
    public class MacroCategoryPasteCommand : MacroCategoryInsertCommand
    {
        public MacroCategoryPasteCommand(MacroCategory category, MacroCategory referenceCategory, MacroActivity macroActivity)
            : base(category, referenceCategory, macroActivity)
        {
            this.description = Program.RM.GetString("CommandMacroCategoryPasteDescription");
        }
    }
}
