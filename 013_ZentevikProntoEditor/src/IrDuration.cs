/*
 * Pairs an IR duration kind with an unsigned 32-bit length; IsSameAs requires both to match.
 */
using System;

namespace Zentevik.Pronto.Editor
{
	public struct IrDuration
	{
		public IrDurationType Type;
		public UInt32 Duration;

        public IrDuration(IrDurationType type, UInt32 duration)
		{
            this.Type		= type;
            this.Duration	= duration;

			return;
		}

        /// <summary>
        /// The same length under a different Type counts as different.
        /// </summary>
        public bool IsSameAs(IrDuration refIrDuration)
        {
            if (Type != refIrDuration.Type)
                return false;

            if (Duration != refIrDuration.Duration)
                return false;

            return true;
        }
	}

}
