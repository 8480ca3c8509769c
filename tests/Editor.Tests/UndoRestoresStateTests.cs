/*
 * Two tests of CommandManager with objects from a bare DataManager. The first saves after renaming
 * an activity, undoes, submits a different rename and then undoes and redoes it, checking that the
 * document counts as modified although the history is as deep as at the save. The second sets a
 * button's background to transparent by command and checks that Undo brings back red.
 */
using System.Drawing;
using Xunit;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// What undo and redo give back: the saved state of a document and the look of a button.
    /// </summary>
    public class UndoRestoresStateTests
    {
        private readonly DataManager dataManager = new DataManager();
        private readonly CommandManager commands = new CommandManager();

        [Fact]
        public void RedoToTheSavedDepthOnAnotherBranchStaysModified()
        {
            Activity activity = dataManager.CreateActivity();
            dataManager.AddActivity(activity);
            Assert.True(commands.SubmitCommand(this, new ActivityNameCommand(activity, "Watch TV")));
            // Marks the state after the rename to Watch TV as saved.
            commands.NotifySaved();
            commands.Undo();
            // A new command after Undo starts another branch, so the saved Watch TV step can no
            // longer be redone.
            Assert.True(commands.SubmitCommand(this, new ActivityNameCommand(activity, "Listen to radio")));
            commands.Undo();
            // Redo comes back to the saved depth of one command, but holding the unsaved rename.
            commands.Redo();

            // "Listen to radio" was never saved.
            Assert.Equal("Listen to radio", activity.Name);
            Assert.True(commands.Modified);
        }

        [Fact]
        public void TransparentButtonBackgroundIsUndone()
        {
            ButtonItem button = dataManager.CreateButtonItem();
            button.BackgroundColor = Color.Red;

            // The command must hold the earlier colour, red, for Undo to restore it.
            Assert.True(commands.SubmitCommand(this, new ButtonBackgroundColorCommand(button, Color.Transparent)));
            Assert.Equal(Color.Transparent, button.BackgroundColor);
            commands.Undo();
            Assert.Equal(Color.Red, button.BackgroundColor);
        }
    }
}
