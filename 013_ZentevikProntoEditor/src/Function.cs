/*
 * Base for device functions. It keeps a name, a bit set of differences from My Database and the
 * links of the actions that use it. A rename raises NameChanged only when the name really changes
 * and notifications are enabled. SetReason and ResetReason update the bit set and send a NewFlags
 * notice only when the set changes, and ValidityReason turns the set into one message.
 * PropagateState passes validity changes to every link before the function's own listeners hear of
 * them. SetKeyState chooses the drag operation, cursor and text from the current mouse buttons and
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.DbInterfaces;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Base of the IR and serial functions of a device. It holds the name, the reasons why the
    /// function is out of sync with My Database, and the links of the actions that use it.
    /// </summary>
    public abstract class Function : Element, ICfFunction, IDbFunction, ITarget<Function, ElementEventArgs>
    {
        /// <summary>
        /// Bit flags; Valid means in sync. AllDifferent covers every difference bit.
        /// </summary>
        [Flags]
        public enum ReasonForOutOfSync : short
        {
            Valid = 0x0000,
            CommandDiffers = 0x0001,
            DurationDiffers = 0x0002,
            RepeatDiffers = 0x0004,
            /// <summary>
            /// 0x0FFF sets the low twelve bits, so it covers the three defined bits and any further
            /// bit up to 0x0800.
            /// </summary>
            AllDifferent = 0x0FFF
        }

        protected string name = "";

        protected ReasonForOutOfSync outofsyncreason = ReasonForOutOfSync.Valid;

        private Collection<ILink<Function, ElementEventArgs>> links = new Collection<ILink<Function, ElementEventArgs>>();

        public event EventHandler<FunctionNameEventArgs> NameChanged;

        protected Function(DataManager dataManager, uint id) : base(dataManager, id)
        {
        }

        public abstract FunctionType Type { get; }

        public string Name
        {
            get { return name; }
            set
            {
                // Null is stored as an empty string, so setting null when the name is already
                // empty counts as no change and raises no notice.
                if (value == null)
                {
                    value = "";
                }
                if (name == value)
                {
                    return;
                }
                name = value;
                OnNameChanged(this, new FunctionNameEventArgs(FunctionNameEventArgs.ChangeFlags.Name));
            }
        }

        protected virtual void OnNameChanged(object sender, FunctionNameEventArgs e)
        {
            if (notificationsEnabled && NameChanged != null)
            {
                NameChanged(sender, e);
            }
        }

        public virtual void Notify(FunctionNameEventArgs args)
        {
            // Notify switches notificationsEnabled on and leaves it on before raising the event.
            // The explicit notice is delivered even if notifications were off, and later renames
            // are reported too.
            notificationsEnabled = true;
            OnNameChanged(this, args);
        }

        public override string ToString()
        {
            return name;
        }

        #region Out of sync reasons

        public bool SyncedWithMyDb
        {
            get { return outofsyncreason == ReasonForOutOfSync.Valid; }
        }

        /// <summary>
        /// ORs the bits in and notifies only when the set changes.
        /// </summary>
        public void SetReason(ReasonForOutOfSync more)
        {
            ReasonForOutOfSync oldreason = outofsyncreason;
            // Example: with CommandDiffers set, SetReason(CommandDiffers | RepeatDiffers) gives
            // 0x0005 and notifies; calling it again leaves 0x0005 and sends nothing.
            outofsyncreason |= more;
            if (outofsyncreason != oldreason)
            {
                ElementEventArgs eeargs = new ElementEventArgs(ElementEventArgs.ChangeFlags.NewFlags, this);
                eeargs.Initiator = null;
                Notify(eeargs);
            }
        }

        public void ResetReason(ReasonForOutOfSync less)
        {
            ReasonForOutOfSync oldreason = outofsyncreason;
            // Clearing bits that are not set leaves the set unchanged and sends no notice;
            // ResetReason(AllDifferent) returns the function to Valid.
            outofsyncreason &= ~less;
            if (outofsyncreason != oldreason)
            {
                ElementEventArgs eeargs = new ElementEventArgs(ElementEventArgs.ChangeFlags.NewFlags, this);
                eeargs.Initiator = null;
                Notify(eeargs);
            }
        }

        public string GetValidityReason(ReasonForOutOfSync reason)
        {
            // Only the three single bits have a message; a combined value such as 0x0003, or
            // Valid, or AllDifferent, falls to the default and yields an empty string.
            switch (reason)
            {
                case ReasonForOutOfSync.CommandDiffers:
                    return Program.RM.GetString("Warning_Function_CommandDiffers");
                case ReasonForOutOfSync.DurationDiffers:
                    return Program.RM.GetString("Warning_Function_DurationDiffers");
                case ReasonForOutOfSync.RepeatDiffers:
                    return Program.RM.GetString("Warning_Function_RepeatDiffers");
                default:
                    return "";
            }
        }

        protected bool CommandDiffers
        {
            get { return (outofsyncreason & ReasonForOutOfSync.CommandDiffers) == ReasonForOutOfSync.CommandDiffers; }
        }

        protected bool DurationDiffers
        {
            get { return (outofsyncreason & ReasonForOutOfSync.DurationDiffers) == ReasonForOutOfSync.DurationDiffers; }
        }

        protected bool RepeatDiffers
        {
            get { return (outofsyncreason & ReasonForOutOfSync.RepeatDiffers) == ReasonForOutOfSync.RepeatDiffers; }
        }

        /// <summary>
        /// Deleted and Removed come first, then the first difference with My Database, in the
        /// order command, repeat, duration.
        /// </summary>
        public override string ValidityReason
        {
            get
            {
                // A non-empty reason from the base element wins over any difference with My
                // Database.
                string reason = base.ValidityReason;
                if (reason.Length > 0)
                {
                    return reason;
                }
                // Only one difference is reported. With all three bits set, the command message is
                // returned, and repeat is checked before duration, unlike the order of the bits.
                if (CommandDiffers)
                {
                    return GetValidityReason(ReasonForOutOfSync.CommandDiffers);
                }
                if (RepeatDiffers)
                {
                    return GetValidityReason(ReasonForOutOfSync.RepeatDiffers);
                }
                if (DurationDiffers)
                {
                    return GetValidityReason(ReasonForOutOfSync.DurationDiffers);
                }
                return "";
            }
        }

        #endregion

        #region Links from actions

        public void AddReference(ILink<Function, ElementEventArgs> link)
        {
            // A link that is already held is not added a second time, so a single RemoveReference
            // takes it out.
            if (!links.Contains(link))
            {
                links.Add(link);
            }
        }

        public void RemoveReference(ILink<Function, ElementEventArgs> link)
        {
            links.Remove(link);
        }

        public void DropLink(ILink<Function, ElementEventArgs> link)
        {
            // Only a registered link is asked to drop its reference, and the link itself decides
            // whether it calls RemoveReference back.
            if (links.Contains(link))
            {
                link.DropReference(this);
            }
        }

        public void DropAllLinks()
        {
            // The loop always takes the last link and reads the count again after each
            // DropReference, because the link may remove itself. If the count did not change, the
            // link is removed here, so either way the list gets one shorter.
            int lastindex = links.Count - 1;
            while (lastindex >= 0)
            {
                links[lastindex].DropReference(this);
                // a link that does not remove itself is taken out here
                if (links.Count - 1 == lastindex)
                {
                    links.RemoveAt(lastindex);
                }
                lastindex = links.Count - 1;
            }
        }

        public void DropExternalLinks()
        {
            // The loop walks backwards because DropReference may take the link out of the list;
            // the i < links.Count test skips an index that callbacks have already shrunk the list
            // past.
            for (int i = links.Count - 1; i >= 0; i--)
            {
                if (i < links.Count && links[i].IsTargetExternal())
                {
                    links[i].DropReference(this);
                }
            }
        }

        public Collection<ILink<Function, ElementEventArgs>> GetLinks()
        {
            // Callers get a copy, so they can drop links while looping over the result without
            // changing the list being walked.
            return new Collection<ILink<Function, ElementEventArgs>>(new List<ILink<Function, ElementEventArgs>>(links));
        }

        public int LinkCount
        {
            get { return links.Count; }
        }

        /// <summary>
        /// Validity changes reach the actions that use this function as well as the listeners.
        /// </summary>
        protected override void PropagateState(ElementEventArgs e)
        {
            // Every link gets OnTargetValidityChange before the function's own listeners are told.
            if (links != null)
            {
                for (int i = 0; i < links.Count; i++)
                {
                    links[i].OnTargetValidityChange(e);
                }
            }
            OnElementStateChanged(this, e);
        }

        #endregion

        #region Element

        /// <summary>
        /// Empty at this level, so copying or detaching a function touches none of its links.
        /// </summary>
        public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
        {
        }

        public override void ClearExternalLinks()
        {
        }

        public override DragOperation DragOperation
        {
            get { return dragOperation; }
        }

        public override System.Windows.Forms.Cursor DragCursor
        {
            get { return dragCursor; }
        }

        public override string DragDescription
        {
            get { return dragDescription; }
        }

        /// <summary>
        /// SetKeyState fills these values and the three properties above read them. They stay None,
        /// the default cursor and empty text until a left-button drag is seen.
        /// </summary>
        DragOperation dragOperation = DragOperation.None;
        System.Windows.Forms.Cursor dragCursor = System.Windows.Forms.Cursors.Default;
        string dragDescription = "";

        // As for a device delay: Alt with the left button replaces, the left button alone inserts.
        public override void SetKeyState()
        {
            // Alt is tested first because the plain left-button test would also match an Alt drag.
            // With any other button, or none, the previous drag values are kept.
            if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt)
            {
                dragOperation = DragOperation.FunctionReplace;
                dragCursor = MainForm.ReplaceFunctionCursor;
                dragDescription = Program.RM.GetString("ComponentFunctionDragOut");
            }
            else if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
            {
                dragOperation = DragOperation.FunctionInsert;
                dragCursor = MainForm.FunctionCursor;
                dragDescription = Program.RM.GetString("ComponentFunctionDragOut");
            }
        }

        #endregion
    }
}
