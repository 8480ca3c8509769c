/*
 * Event data describing how an element changed, carrying the flag mask, the affected Element and
 * an optional Initiator; each read-only property tests one flag.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class ElementEventArgs : EventArgs
	{
		[Flags]
		public enum ChangeFlags : short
		{
			NoChange	= 0x0000,
			Removed		= 0x0001,
			Deleted     = 0x0002,
			Restored	= 0x0004,
			Parent		= 0x0008,
			ParentState = 0x0010,
			Valid		= 0x0020,
			// Names the model classes use for the same two values.
			None			= NoChange,
			/// <summary>
			/// This alias and every one after it equal 0x0020, so setting or testing any of them is
			/// the same as using Valid.
			/// </summary>
			NewFlags		= Valid,
			ValidityChange	= Valid,
			ValidityCheck	= Valid,
			ContentsChanged	= Valid,
			ChildState		= Valid,
			ValidityOfActionOrMacroItem = Valid,
			Validity		= Valid,
			ValidityChanged	= Valid,
			State			= Valid,
			StateChanged	= Valid
		}

		public ChangeFlags	WhatChanged;
		public Element Element;
		public object Initiator;

		public ElementEventArgs(ChangeFlags changes)
		{
			WhatChanged = changes;
		}

		/// <summary>
		/// Used when the changed element is known; the one-argument constructor leaves Element
		/// null.
		/// </summary>
		public ElementEventArgs (ChangeFlags changes, Element me)
		{
			WhatChanged = changes;
			Element = me;
		}

		/// <summary>
		/// Removed and Deleted are separate bits (0x0001 and 0x0002), so either can be true without
		/// the other.
		/// </summary>
		public bool Removed
		{
			get { return (WhatChanged & ChangeFlags.Removed) == ChangeFlags.Removed; }
		}

		public bool Deleted
		{
			get { return (WhatChanged & ChangeFlags.Deleted) == ChangeFlags.Deleted; }
		}

		public bool Restored
		{
			get { return (WhatChanged & ChangeFlags.Restored) == ChangeFlags.Restored; }
		}

		public bool Parent
		{
			get { return (WhatChanged & ChangeFlags.Parent) == ChangeFlags.Parent; }
		}

		public bool ParentState
		{
			get { return (WhatChanged & ChangeFlags.ParentState) == ChangeFlags.ParentState; }
		}

		public bool Valid
		{
			get { return (WhatChanged & ChangeFlags.Valid) == ChangeFlags.Valid; }
		}
	}
}
