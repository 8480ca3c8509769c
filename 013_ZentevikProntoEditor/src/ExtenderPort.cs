/*
 * Identifies an extender port by its type and number, gives a display text for it, and compares
 * two ports field by field.
 */
using System;
using System.Text;

namespace Zentevik.Pronto.Editor
{
	public struct ExtenderPort
	{
		public PortType Type;
		public UInt32 Number;

        public ExtenderPort(PortType type, UInt32 number)
		{
			this.Type		= type;
			this.Number		= number;

			return;
		}

		/// <summary>
		/// The text is the type's enum name, then " Port ", then the number; for example, number 3
		/// gives "&lt;TypeName&gt; Port 3".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Type.ToString());
			sb.Append(" Port ");
			sb.Append(Number);

			return sb.ToString();

		}

        public bool IsSameAs(ExtenderPort refExtenderPort)
        {
            if (Type != refExtenderPort.Type)
                return false;

            if (Number != refExtenderPort.Number)
                return false;

            return true;
        }

	}

}
