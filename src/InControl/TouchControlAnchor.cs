/*
 * Nine screen anchors, ordered by column from left to center to right, and top to bottom within
 * each column.
 */
namespace InControl
{
	public enum TouchControlAnchor : int
	{
		TopLeft = 0,
		CenterLeft,
		BottomLeft,
		TopCenter,
		Center,
		BottomCenter,
		TopRight,
		CenterRight,
		BottomRight
	}
}
