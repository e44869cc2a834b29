/*
 * Reasons a binding source is rejected: none, or a duplicate on the action or action set.
 */
namespace InControl
{
	public enum BindingSourceRejectionType : int
	{
		None = 0,
		DuplicateBindingOnAction,
		DuplicateBindingOnActionSet
	}
}
