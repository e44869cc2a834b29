/*
 * Native input settings: the update rate, whether XInput is used, and whether sleep is prevented.
 */
namespace InControl
{
	public struct NativeInputOptions
	{
		public ushort updateRate;
		public bool enableXInput;
		public bool preventSleep;
	}
}
