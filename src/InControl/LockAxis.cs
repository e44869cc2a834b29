/*
 * Axis lock setting, with None first and therefore the default value.
 */
namespace InControl
{
	public enum LockAxis : int
	{
		None,
		Horizontal,
		Vertical
	}
}
