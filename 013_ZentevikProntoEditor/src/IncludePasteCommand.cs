using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Type: Class
    /// Name: IncludePasteCommand
    /// Purpose: Command for handling undo and redo actions for a include paste operation.
    /// </summary>
    public class IncludePasteCommand : Command
    {
        /// <summary>
        /// Activity to which the include is to be added.
        /// </summary>
        private Activity activity;

        /// <summary>
        /// Include to be added / removed.
        /// </summary>
        private Collection<Include> includes;

        /// <summary>
        /// Whether the includes will be disposed along with the IncludePasteCommand object.
        /// Default is false. Set once the includes have been removed from the activity.
        /// </summary>
        private bool disposeInclude;

        /// <summary>
        /// Type:	Constructor
        /// Name:	IncludePasteCommand
        /// Purpose:	Constructor for the Command.
        /// </summary>
        public IncludePasteCommand(Activity activity, Collection<Include> includes)
        {
            // The collection is held by reference; this command owns the includes only after Undo
            // takes them out of the activity.
            this.activity = activity;
            this.includes = includes;

            // Set description value.
            this.description = "Paste Library";
        }

        /// <summary>
        /// Type: Destructor
        /// Name: ~IncludePasteCommand
        /// Purpose: Frees up resources used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    // Release managed resources
                    if (disposing)
                    {
                        if (includes != null)
                        {
                            for (int ii = 0; ii < includes.Count; ii++)
                            {
                                // Includes are freed only when they are not in the activity; after
                                // Execute or Redo the activity owns them.
                                if (disposeInclude)
                                {
                                    includes[ii].Dispose();
                                }
                                includes[ii] = null;
                            }
                            includes.Clear();
                        }
                    }
                }
                finally
                {
                    //Let the base class explicitly free up it's resources.
                    base.Dispose(disposing);

                    //Set Disposed flag to true indicating that object has been
                    //disposed out of memory.
                    disposed = true;
                }
            }
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Execute
        /// Args:	none
        /// Purpose:	Starts execution of the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Execute(object initiator)
        {
            int[] keys = null;

            activity.SuppressNotifications = true;
            // AddIncludes returns one entry per include, with -1 for an include that was not
            // added.
            keys = activity.AddIncludes(includes);
            activity.SuppressNotifications = false;

            // An empty or null result, or one where every entry is -1, counts as failure; a
            // partial paste still counts as success.
            if (keys == null || keys.Length == 0)
            {
                return false;
            }
            else
            {
                int validKeys = 0;
                for (int ii = 0; ii < keys.Length; ii++)
                {
                    if (keys[ii] != -1)
                    {
                        validKeys++;
                    }
                }

                if (validKeys == 0)
                {
                    return false;
                }
            }

            // The activity now holds the includes, so Dispose must not free them.
            disposeInclude = false;

            // No UI update if the activity is currently loading or if we are
            // in test mode.
            if (Notify)
            {
                // Send an event for include addition.
                IncludeListChangeEventArgs includeChangeEvent = 
                    new IncludeListChangeEventArgs(IncludeListChangeEventArgs.ChangeFlags.Added);
                includeChangeEvent.Count = includes.Count;
                includeChangeEvent.Index = new int[includeChangeEvent.Count];
                includeChangeEvent.Item = new Include[includeChangeEvent.Count];
                for (int ii = 0; ii < includeChangeEvent.Count; ii++)
                {
                    includeChangeEvent.Item[ii] = includes[ii];
                    // The event lists every include, even ones not added; those get whatever
                    // IndexOf returns.
                    includeChangeEvent.Index[ii] = activity.IndexOf(includes[ii]);
                }

                includeChangeEvent.Initiator = initiator;

                activity.Notify(includeChangeEvent);
            }

            return true;
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Undo
        /// Args:	none
        /// Purpose:	Undo the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Undo()
        {
            int[] indices;

            activity.SuppressNotifications = true;
            // DeleteIncludes returns one entry per include; a negative entry means that include
            // was not removed.
            indices = activity.DeleteIncludes(includes);
            activity.SuppressNotifications = false;

            // The includes are no longer held by the activity; dispose them
            // along with this command.
            disposeInclude = true;

            // No UI update if the activity is currently loading or if we are
            // in test mode.
            if (Notify)
            {
                List<int> includeIndices = new List<int> ();
                List<Include> deletedIncludes = new List<Include>();

                // Only removed includes go into the event, with the same index pairing positions
                // and items.
                for (int ii = 0; ii < indices.Length; ii++)
                {
                    if (indices[ii] >= 0)
                    {
                        includeIndices.Add(indices[ii]);
                        deletedIncludes.Add(includes[ii]);
                    }
                }

                if (deletedIncludes.Count == 0)
                {
                    // Nothing was removed, so there is nothing to notify.
                    return true;
                }

                // Send an event for include removal.
                IncludeListChangeEventArgs includeChangeEvent = 
                    new IncludeListChangeEventArgs (
                    IncludeListChangeEventArgs.ChangeFlags.Deleted);
                includeChangeEvent.Count = includeIndices.Count;
                includeChangeEvent.Index = includeIndices.ToArray();
                includeChangeEvent.Item = deletedIncludes.ToArray();

                includeChangeEvent.Initiator = this;

                activity.Notify(includeChangeEvent);
            }

            return true;
        }

        /// <summary>
        /// Type:	Function
        /// Name:	Redo
        /// Args:	none
        /// Purpose:	Redo the command.
        /// </summary>
        /// <returns>true, if command was executed - false otherwise.</returns>
        public override bool Redo()
        {
            // Redo calls Execute again, which puts the includes back and clears the dispose flag.
            return Execute(this);
        }
    }
}
