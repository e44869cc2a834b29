/*
 * How a device connects, stored as a ushort: unknown, USB or Bluetooth.
 */
namespace InControl
{
	public enum NativeDeviceTransportType : ushort
	{
		Unknown,
		USB,
		Bluetooth
	}
}
