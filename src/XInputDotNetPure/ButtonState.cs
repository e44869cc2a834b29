/*
 * Button state, with Pressed first and therefore the default value.
 */
namespace XInputDotNetPure
{
	public enum ButtonState
	{
		Pressed,
		Released,
	}
}
