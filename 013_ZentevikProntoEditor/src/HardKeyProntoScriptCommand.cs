using System;
using System.Text;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// This class is the base of's the two classes - HardKeyProntoScriptCommand
    /// and HardKeyProntoScriptActiveCommand classes. This class is not meant for
    /// creating concrete objects.
    /// </summary>
    public class HardKeyProntoScriptBaseCommand : Command
    {
        /// <summary>
        /// The HardKey to be operated on.
        /// </summary>
        private HardKey key = null;

        /// <summary>
        /// Flags specifying whether only the prontoScript is to be
        /// changed, whether the prontoScriptActive should be changed
        /// or both should be changed.
        /// </summary>
        private HardKeyAttributeChangeEventArgs.ChangeFlags change = 0;

        /// <summary>
        /// A reference to the prontoScript. If the command is supposed
        /// to change the existing script, the object in the key will
        /// be replaced with the one in this object.
        /// </summary>
        protected String prontoScript = null;

        /// <summary>
        /// The prontoScriptActive flag saved from the key.
        /// </summary>
        protected Boolean prontoScriptActivated = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="change"></param>
        public HardKeyProntoScriptBaseCommand(HardKey key, HardKeyAttributeChangeEventArgs.ChangeFlags change)
        {
            this.key = key;
            // change decides which attributes Execute touches; with both flags set, the script is
            // swapped and the active flag is flipped.
            this.change = change;
            this.description = Program.RM.GetString("CommandProntoScript");
        }

        /// <summary>
        /// Type: Destructor
        /// Name: ~HardKeyProntoScriptBaseCommand
        /// Purpose: All resources used are freed here before destroying the object.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                key = null;

                base.Dispose(disposing);
                disposed = true;
            }
        }

        /// <summary>
        /// Execute the command by storing the current key attributes
        /// and overwriting them with the ones in the command object.
        /// Then swap the current and the stored attributes.
        /// </summary>
        /// <returns></returns>
        public override bool Execute(object initiator)
        {
            // Execute is its own inverse: the script is swapped with the stored one and the flag
            // is flipped, so Undo and Redo just call it again.
            key.SuppressNotifications = true;

            // Prepare the change event args for sending the key attribute
            // changes via notifications
            HardKeyAttributeChangeEventArgs changeEventArgs = new HardKeyAttributeChangeEventArgs(change);

            // Change the prontoscript and save the current one into this command.
            if (changeEventArgs.ProntoScriptChanged)
            {
                String tempProntoScript;
                
                // Change the key's script
                tempProntoScript = key.ProntoScript;
                key.ProntoScript = prontoScript;

                // Save the current one
                prontoScript = tempProntoScript;
            }

            // Toggle the prontoscriptactive flag and save the current one into this
            // command.
            if (changeEventArgs.ProntoScriptActiveChanged)
            {
                // Save the current key attribute
                prontoScriptActivated = key.IsProntoScriptActive;

                // Set the attribute to the opposite of the saved one
                key.IsProntoScriptActive = !prontoScriptActivated;
            }

            key.SuppressNotifications = false;

            // Prepare the command's notification
            if (Notify)
            {
                changeEventArgs.Initiator = initiator;

                key.Notify(changeEventArgs);
            }

            return true;
        }

        /// <summary>
        /// Undo the script change.
        /// </summary>
        public override bool Undo()
        {
            return Execute(this);
        }

        /// <summary>
        /// Redo the script change.
        /// </summary>
        public override bool Redo()
        {
            return Execute(this);
        }
    }

    /// <summary>
    /// This class handles the undo/redo actions for replacing
    /// the current set of HardKey Prontoscript and related
    /// attributes.
    /// </summary>
    public class HardKeyProntoScriptCommand : HardKeyProntoScriptBaseCommand
    {
        // Note, this class does not have any members of its own. It
        // uses all its elder's members.

        public HardKeyProntoScriptCommand(HardKey key, String script) :
            base(key, HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScript)
        {
            // The script to apply is set only after the base constructor has run, and the first
            // Execute swaps it into the key.
            this.prontoScript = script;
        }
    }

    /// <summary>
    /// This class handles the undo/redo actions for changing the
    /// HardKeyProntoScriptActive attribute only.
    /// </summary>
    public class HardKeyProntoScriptActiveCommand : HardKeyProntoScriptBaseCommand
    {
        /// <summary>
        /// Needs no stored value: every Execute, Undo or Redo flips the key's active flag.
        /// </summary>
        public HardKeyProntoScriptActiveCommand(HardKey key)
            : base(key, HardKeyAttributeChangeEventArgs.ChangeFlags.ProntoScriptActive)
        {
        }

    }
}
