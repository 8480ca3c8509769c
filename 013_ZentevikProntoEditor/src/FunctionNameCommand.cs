/*
 * Renames a function by swapping its name with a stored name, so Execute, Undo and Redo all
 * perform the same exchange.
 */
namespace Zentevik.Pronto.Editor
{
    public class FunctionNameCommand : Command
    {
        private string replacedName;
        private Function function;

        public FunctionNameCommand(string replace, Function function)
        {
            this.replacedName = replace;
            this.function = function;
            this.description = Program.RM.GetString("CommandFunctionNameDescription");
        }

        public override bool Execute(object sender)
        {
            this.function.SuppressNotifications = true;
            // Example: the name is "Play" and the stored name is "Start". After Execute the
            // function is named "Start" and the field holds "Play", which Undo puts back.
            string newReplacedName = this.function.Name;
            this.function.Name = this.replacedName;
            this.replacedName = newReplacedName;
            this.function.SuppressNotifications = false;
            if (this.Notify)
            {
                // The event is sent without an Initiator being set, unlike the other commands.
                this.function.Notify(new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Name));
            }
            return true;
        }

        public override bool Undo()
        {
            return this.Execute(this);
        }

        public override bool Redo()
        {
            return this.Execute(this);
        }
    }
}
