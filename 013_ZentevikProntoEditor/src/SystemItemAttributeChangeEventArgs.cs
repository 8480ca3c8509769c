/*
 * Carries flags naming which system-item attributes changed; SystemItem raises Images from
 * ChangeImage and DefaultImage from the DefaultImageIndex setter.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public class SystemItemAttributeChangeEventArgs : EventArgs
	{
		[Flags]
		public enum ChangeFlags : short
		{
			NoChange = (0 << 0),
			Images = (1 << 0),
			DefaultImage = (1 << 1),
			AllNew = (Images | DefaultImage)
		}

		public ChangeFlags WhatChanged;
		public Object Initiator;

		public SystemItemAttributeChangeEventArgs(ChangeFlags changes)
		{
			WhatChanged = changes;
		}

		public bool ImagesChanged
		{
            // True whenever the Images bit is set, even alongside DefaultImage, as with AllNew
            // (value 3).
            get { return (WhatChanged & ChangeFlags.Images) == ChangeFlags.Images; }
		}

		public bool DefaultImageChanged
		{
            get { return (WhatChanged & ChangeFlags.DefaultImage) == ChangeFlags.DefaultImage; }
		}
	}
}
