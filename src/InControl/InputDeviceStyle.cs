namespace InControl
{
	/// <summary>
	/// This enum represents the different styles of analog controllers, so long as
	/// it can be standardized into the InputControlTypes avialable to games.
	/// </summary>
	public enum InputDeviceStyle : int
	{
		/// <summary>
		/// Unknown is 0 and the default. The rest count up from it, so new styles go at the end.
		/// </summary>
		Unknown = 0,
		Xbox360,
		XboxOne,
		PlayStation2,
		PlayStation3,
		PlayStation4,
		PlayStationVita,
		PlayStationMove,
		Ouya,
		Steam,
		AppleMFi,
		AmazonFireTV,
		NVIDIAShield,
		NintendoWii,
		NintendoWiiU,
		NintendoSwitch,
		Vive,
		Oculus
	}
}
