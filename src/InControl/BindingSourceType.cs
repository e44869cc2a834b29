/*
 * Kinds of binding source, with None at zero: device, key, mouse or unknown device.
 */
namespace InControl
{
	public enum BindingSourceType : int
	{
		None = 0,
		DeviceBindingSource,
		KeyBindingSource,
		MouseBindingSource,
		UnknownDeviceBindingSource
	}
}
