namespace MaestroProducts
{
	/// <summary>
	/// The simulated models; Unknown stands for a name the table does not hold.
	/// </summary>
	public enum Product
	{
		Unknown,
		TSU9600,
		TSU9400,
		RC9001,
		TSU9800,
		TSU9300
	}

	/// <summary>
	/// Panel layouts; a product without one (Unknown) keeps None and has no display size.
	/// </summary>
	public enum LayoutStyle
	{
		None,
		Midi,
		Mini,
		Maxi,
		Mili,
		Wall
	}

	/// <summary>
	/// How the rotary ring is drawn; None draws nothing.
	/// </summary>
	public enum RotaryStyle
	{
		None,
		Radials,
		Knobs
	}

	public enum MaestroBrand
	{
		Unknown,
		Zentevik,
		Selbebex
	}

	/// <summary>
	/// The names and pictures a brand shows: window title, icon, About picture and the name of
	/// its copyright text in the Texts resources.
	/// </summary>
	class BrandInfo
	{
		public string ApplicationName;
		public System.Drawing.Icon Icon;
		public System.Drawing.Image AboutImage;
		public string CopyrightTextResource;
	}
}
