/*
 * Names a lighting scene by text and numeric id, treating a null name as empty wherever Name is
 * read.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public struct LutronLightingActivityScene
	{
		public string name;
		public UInt32 Id;

        /// <summary>
        /// Reads other.Name rather than the field, so a null name in the source becomes "" in the
        /// copy.
        /// </summary>
        public LutronLightingActivityScene(LutronLightingActivityScene other)
        {
            this.name = other.Name;
            this.Id = other.Id;
        }

		public LutronLightingActivityScene(string name, UInt32 id)
		{
			this.name = name;
			this.Id = id;

			return;
		}

		public string Name
		{
			get
			{
				if (name == null)
					return "";
				return name;
			}
			set
			{
				name = value;
			}
		}

        public bool IsSameAs(LutronLightingActivityScene refLutronLightingActivityScene)
        {
            // Because Name never returns null, CompareTo cannot throw here. Zero means the names
            // sort equal under the current culture.
            if (Name.CompareTo(refLutronLightingActivityScene.Name) != 0)
                return false;

            if (Id != refLutronLightingActivityScene.Id)
                return false;

            return true;
        }
	}

}
