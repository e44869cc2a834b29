/*
 * Axes a drag may follow; Both is zero and therefore the default.
 */
namespace InControl
{
	public enum DragAxis : int
	{
		Both,
		Horizontal,
		Vertical
	}
}
