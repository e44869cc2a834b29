namespace InControl
{
	/// <summary>
	/// This enum represents the various input device types InControl supports.
	/// </summary>
	public enum InputDeviceClass : int
	{
		/// <summary>
		/// The device is not one InControl can handle.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// The device is a keyboard.
		/// </summary>
		Keyboard,
		/// <summary>
		/// The device is a mouse.
		/// </summary>
		Mouse,
		/// <summary>
		/// The device is an analog controller of some sort.
		/// </summary>
		Controller,
		/// <summary>
		/// The device is a remote control, or media button.
		/// </summary>
		Remote,
		/// <summary>
		/// The device is a flight stick.
		/// </summary>
		FlightStick
	}
}
