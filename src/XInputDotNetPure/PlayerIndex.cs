/*
 * Controller slots One to Four, numbered zero to three.
 */
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One = 0,
		Two,
		Three,
		Four,
	}
}
