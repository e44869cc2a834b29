// Stand-in for InControl's PlayerAction: a named action with its key bindings, its state per frame and listening for a new binding.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace InControl
{
	public class PlayerAction
	{
		public string Name { get; private set; }
		public ReadOnlyCollection<BindingSource> Bindings { get; private set; }

		readonly PlayerActionSet owner;
		readonly List<BindingSource> bindings = new List<BindingSource>();
		readonly List<BindingSource> defaultBindings = new List<BindingSource>();
		readonly KeyBindingSourceListener listener = new KeyBindingSourceListener();
		bool thisState, lastState;

		public PlayerAction(string name, PlayerActionSet owner)
		{
			Name = name;
			this.owner = owner;
			Bindings = bindings.AsReadOnly();
			owner.AddPlayerAction(this);
		}

		/// <summary>
		/// Unlike InControl, where a manager updates each set every frame, the state here updates
		/// on the first read in a frame, for the whole set. A frame in which no action of the set
		/// is read is skipped, so WasPressed then compares with the last frame that was read.
		/// </summary>
		public bool IsPressed { get { owner.Update(); return thisState; } }
		public bool WasPressed { get { owner.Update(); return thisState && !lastState; } }
		public bool WasReleased { get { owner.Update(); return !thisState && lastState; } }
		public float Value { get { return IsPressed ? 1f : 0f; } }

		public void AddDefaultBinding(params Key[] keys)
		{
			BindingSource binding = new KeyBindingSource(keys);
			if (defaultBindings.Contains(binding)) return;
			defaultBindings.Add(binding);
			if (!bindings.Contains(binding)) bindings.Add(binding);
		}

		public void ClearBindings() { bindings.Clear(); }

		internal void SetBindings(IEnumerable<BindingSource> list)
		{
			bindings.Clear();
			bindings.AddRange(list);
		}

		internal void ResetBindings() { SetBindings(defaultBindings); }

		internal bool HasBinding(BindingSource binding) { return bindings.Contains(binding); }

		public void ListenForBinding()
		{
			owner.listenWithAction = this;
			listener.Reset();
		}

		public void StopListeningForBinding()
		{
			if (owner.listenWithAction == this) owner.listenWithAction = null;
		}

		// While the set listens for a binding, none of its actions is pressed.
		internal void UpdateState(bool enabled)
		{
			lastState = thisState;
			thisState = enabled && bindings.Any(b => b.GetState(null));
		}

		internal void DetectBinding()
		{
			BindingListenOptions options = owner.ListenOptions;
			BindingSource binding = listener.Listen(options, null);
			if (binding == null) return;
			if (options.OnBindingFound != null && !options.OnBindingFound(this, binding)) return;
			BindingSourceRejectionType rejection = HasBinding(binding) ? BindingSourceRejectionType.DuplicateBindingOnAction
				: !options.AllowDuplicateBindingsPerSet && owner.HasBinding(binding) ? BindingSourceRejectionType.DuplicateBindingOnActionSet
				: BindingSourceRejectionType.None;
			if (rejection != BindingSourceRejectionType.None)
			{
				if (options.OnBindingRejected != null) options.OnBindingRejected(this, binding, rejection);
				return;
			}
			StopListeningForBinding();
			// Every binding here is a key binding, so the limit per type and the overall limit count the same bindings.
			int limit = Math.Min(options.MaxAllowedBindings > 0 ? options.MaxAllowedBindings : int.MaxValue,
				options.MaxAllowedBindingsPerType > 0 ? options.MaxAllowedBindingsPerType : int.MaxValue);
			while (bindings.Count >= limit) bindings.RemoveAt(0);
			bindings.Add(binding);
			if (options.OnBindingAdded != null) options.OnBindingAdded(this, binding);
		}

		internal string Save()
		{
			return Name + string.Concat(bindings.Select(b => "\t" + string.Join("+", ((KeyBindingSource)b).Keys.Select(k => k.ToString()).ToArray())).ToArray());
		}
	}
}
