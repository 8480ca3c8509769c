/*
 * Renames one scene, found by its id, of a lighting activity by swapping its name with the one
 * held by the command, then raises a SceneName change event. Unlike the plain property swaps, this
 * rename can fail: SetSceneName reports whether it succeeded. On failure the command keeps its
 * stored name, sends no event and returns false.
 */
namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Renames a scene of a lighting control activity. Each call swaps the stored and the current
    /// name, so it serves as execute, undo and redo.
    /// </summary>
    public class LutronActivitySceneNameCommand : Command
    {
        private LutronLightingActivity activity;
        private uint sceneId;
        private string name;

        public LutronActivitySceneNameCommand(LutronLightingActivity activity, uint sceneId, string name)
        {
            this.activity = activity;
            this.sceneId = sceneId;
            this.name = name;
            this.description = Program.RM.GetString("CommandLutronLightingActivitySceneNameDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.activity = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            // The old name is read before SetSceneName runs, because once the set succeeds that
            // value cannot be read back.
            string previous = this.activity.GetSceneName(this.sceneId);
            this.activity.SuppressNotifications = true;
            bool done = this.activity.SetSceneName(this.sceneId, this.name);
            this.activity.SuppressNotifications = false;
            // On failure the stored name is left unchanged, so a later call tries the same name
            // again.
            if (!done)
            {
                return false;
            }
            // For example, if scene 2 is named "Dim" and is set to "Evening", the field now holds
            // "Dim" for undo.
            this.name = previous;
            if (this.Notify)
            {
                LutronActivityAttributeChangeEventArgs e = new LutronActivityAttributeChangeEventArgs(
                    LutronActivityAttributeChangeEventArgs.ChangeFlags.SceneName);
                e.Initiator = initiator;
                this.activity.Notify(e);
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
