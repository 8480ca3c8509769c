/*
 * Event argument types that describe changes to the editor's data: page and firm-key list changes
 * pass straight through to ParentEventArgs, while activity attribute and include list changes keep
 * their own fields. Activity changes are bit flags, so one event can report several attributes at
 * once. Include list changes are single enum values, so each event reports exactly one kind of
 * change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	public class PageListChangeEventArgs : ParentEventArgs<Page>
	{
		public PageListChangeEventArgs(ChangeFlags changes) : base(changes)
		{
		}

		public PageListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Page[] items)
			: base(
				changes, count, indices, items)
		{
		}
	}

	public class ActivityAttributeChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Values are distinct bits so they can be OR-ed together; AllNew sets all four bits, so
		/// every ...Changed property below reports true for it.
		/// </summary>
		[Flags]
		public enum ChangeFlags : short
		{
			NoChange = 0,
			Name = 1,
			Background = 2,
			ProntoScriptName = 4,
			ProntoScript = 8,
			AllNew = (1 | 2 | 4 | 8)
		}

		public ChangeFlags WhatChanged;
		/// <summary>
		/// Neither constructor sets Initiator; it stays null unless the raiser assigns it.
		/// </summary>
		public object Initiator;

		public ActivityAttributeChangeEventArgs(ChangeFlags change)
		{
			WhatChanged = change;
		}

		public bool NameChanged
		{
			// Masks out the Name bit, e.g. WhatChanged = Name | ProntoScript (9) gives 9 & 1 = 1,
			// which equals Name, so the result is true.
			get { return ((short) WhatChanged & (short) ChangeFlags.Name) == ((short) ChangeFlags.Name); }
		}

		public bool BackgroundChanged
		{
			get
			{
				return ((short) WhatChanged & (short) ChangeFlags.Background) == ((short) ChangeFlags.Background);
			}
		}

		public bool ProntoScriptNameChanged
		{
			get
			{
				return ((short) WhatChanged & (short) ChangeFlags.ProntoScriptName) ==
				       ((short) ChangeFlags.ProntoScriptName);
			}
		}

		public bool ProntoScriptChanged
		{
			get
			{
				return ((short) WhatChanged & (short) ChangeFlags.ProntoScript) == ((short) ChangeFlags.ProntoScript);
			}
		}
	}

	public class FirmKeyListChangeEventArgs : ParentEventArgs<FirmKey>
	{
		public FirmKeyListChangeEventArgs(ChangeFlags changes) : base(changes)
		{
		}

		public FirmKeyListChangeEventArgs(ChangeFlags changes, int count, int[] indices, FirmKey[] items)
			: base(changes,
			       count,
			       indices,
			       items)
		{
		}
	}

	public class IncludeListChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Not marked as flags and numbered sequentially from zero, so the properties below test
		/// with equality and combined values would match none of them.
		/// </summary>
		public enum ChangeFlags
		{
			Added,
			Deleted,
			Removed,
			Restored,
			AutoIncluded,
			FileModified,
			FileDeleted,
			Reordered
		}

		public Include[] Item;
		public int[] Index;
		/// <summary>
		/// Neither constructor sets SelectionOrder, so it is null unless assigned afterwards.
		/// </summary>
		public int[] SelectionOrder;
		public int Count;

		public ChangeFlags WhatChanged;
		public object Initiator;

		/// <summary>
		/// Only the kind of change is recorded; Item and Index stay null and Count stays zero.
		/// </summary>
		public IncludeListChangeEventArgs(ChangeFlags changes)
		{
			WhatChanged = changes;
		}

		public IncludeListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Include[] items)
		{
			WhatChanged = changes;
			Count = count;
			Index = indices;
			this.Item = items;
		}

		public bool Added
		{
			get { return WhatChanged == ChangeFlags.Added; }
		}

		public bool Deleted
		{
			get { return WhatChanged == ChangeFlags.Deleted; }
		}

		public bool Restored
		{
			get { return WhatChanged == ChangeFlags.Restored; }
		}

		public bool FileModified
		{
			get { return WhatChanged == ChangeFlags.FileModified; }
		}

		public bool FileDeleted
		{
			get { return WhatChanged == ChangeFlags.FileDeleted; }
		}

		public bool AutoIncluded
		{
			get { return WhatChanged == ChangeFlags.AutoIncluded; }
		}

		public bool Reordered
		{
			get { return WhatChanged == ChangeFlags.Reordered; }
		}
	}
}
