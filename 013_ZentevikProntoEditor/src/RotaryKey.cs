using System;
using System.Collections.Generic;
using System.ComponentModel;

using Zentevik.Pronto.Common;

using Zentevik.Pronto.Editor.CFInterfaces;                               //20061005

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for RotaryKey.
	/// </summary>
	[Serializable()]
	public class RotaryKey : HardKey, ICfRotaryKey
	{
		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="dataManager">The parent datamanager instance.</param>
		/// <param name="id">The id of this rotarykey instance.</param>
		public RotaryKey(DataManager dataManager, uint id) : base(dataManager, id)
        {
        }

		/// <summary>
		/// Fixed key type, used to tell key kinds apart without casting.
		/// </summary>
		public override KeyType Type
		{
			get { return KeyType.RotaryKey; }
		}
		/// <summary>
		/// Method that returns the elementType of this element
		/// </summary>
		public override ElementType ElementType
        {
            get { return ElementType.RotaryKey; }
        }

		/// <summary>
		///Method that creates a copy of this rotaryKey 
		/// </summary>
		/// <param name="usedatamanager">The datamanager instance</param>
		/// <param name="substitutiontable">The substitution table</param>
		/// <returns>The copied rotaryKey</returns>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // Unlike some other copies, a null substitution table is allowed here and is passed on
            // to the action list copy.
            if (usedatamanager == null)
                return null;

            RotaryKey rotaryKeyCopy = usedatamanager.CreateRotaryKey();
            rotaryKeyCopy.KeyId = this.keyId;
            rotaryKeyCopy.PunchThrough = this.punchThrough;

            // A key without an action list produces a copy without one as well.
            if (this.actionList != null)
            {
                rotaryKeyCopy.ActionList = this.actionList.CreateCopy(usedatamanager,substitutiontable) as ActionList;
            }
            rotaryKeyCopy.IsConfigurable = this.isConfigurable;

            return rotaryKeyCopy;
        }

	}
}
