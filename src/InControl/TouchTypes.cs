namespace InControl
{
	public enum TouchSpriteShape : int
	{
		Oval,
		Rectangle
	}

	/// <summary>
	/// Percent is 0 and so the default unit.
	/// </summary>
	public enum TouchUnitType : int
	{
		Percent,
		Pixels
	}

	/// <summary>
	/// Catagorize touch sources. This is pretty arbitrary and needs testing on different devices.
	/// </summary>
	public enum TouchType : int
	{
		Direct,
		Indirect,
		Stylus,
		Mouse
	}
}
