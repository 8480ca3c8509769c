namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// An item for a combo box, holding a text and a tag.
	/// </summary>
	public class ComboBoxItem
	{
        
		#region Protected Members
		/// <summary>
		/// Member for a text
		/// </summary>
		protected string text;

		/// <summary>
		/// Member for a tag
		/// </summary>
		protected object tag;
				#endregion
		
		#region Public Members

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">the text value</param>
		/// <param name="tag">a tag</param>
		public ComboBoxItem(string text, object tag)
		{
			// Both values are stored as given; either may be null.
			this.text = text;
			this.tag = tag;
		}

		/// <summary>
		/// Text Property
		/// </summary>
		public string Text
		{
			get
			{
				// Null and empty text both become an empty string, so ToString, which the combo
				// box uses for display, never returns null.
				if (text == null||text.Length==0)
					return "";
				else
					return text;
			}
		}

		/// <summary>
		/// Tag Property
		/// </summary>
		public  object Tag
		{
			get
			{
				return tag;
			}
		}

		/// <summary>
		/// Returns the a string for the component, the value of text.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Text;
		}
		#endregion
	}
}
