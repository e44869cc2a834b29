// Stand-in for InControl's BindingListenOptions: the limits and callbacks of listening for a new binding.
using System;

namespace InControl
{
	public class BindingListenOptions
	{
		// Only keys are listened to here, so these two change nothing.
		public bool IncludeUnknownControllers;
		public bool IncludeMouseButtons;
		public int MaxAllowedBindings;
		public int MaxAllowedBindingsPerType;
		public bool AllowDuplicateBindingsPerSet;
		public Func<PlayerAction, BindingSource, bool> OnBindingFound;
		public Action<PlayerAction, BindingSource> OnBindingAdded;
		public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
	}
}
