namespace MaestroPanel
{
	/// <summary>
	/// The keys of a panel. The values are the key ids the guest uses (the same ids the CF
	/// hard key objects carry, see ProntoCF.DocHardKey); the four wheel areas of a Mini
	/// cursor have ids no script names.
	/// </summary>
	public enum HardKey
	{
		None = 0,
		Backlight = 1,
		PageUp = 2,
		PageDown = 3,
		Firm1 = 4,
		Firm2 = 5,
		Firm3 = 6,
		Firm4 = 7,
		VolumeUp = 8,
		VolumeDown = 9,
		ChannelUp = 10,
		ChannelDown = 11,
		Up = 12,
		Down = 13,
		Left = 14,
		Right = 15,
		OK = 16,
		Mute = 17,
		Audio = 18,
		Video = 19,
		Settings = 20,
		Channel = 21,
		Home = 25,
		Firm5 = 30,
		Menu = 31,
		Guide = 32,
		Power = 33,
		Info = 34,
		Back = 35
	}

	/// <summary>
	/// Which kind of key picture is asked for: the cursor wheel or a single button.
	/// </summary>
	public enum HardKeyImage
	{
		Cursor,
		Button
	}
}
