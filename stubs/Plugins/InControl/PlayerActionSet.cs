// Stand-in for InControl's PlayerActionSet: a set of actions read from UnityEngine.Input once a frame, with Save/Load/Reset of their bindings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
	public abstract class PlayerActionSet
	{
		public BindingListenOptions ListenOptions = new BindingListenOptions();
		public ReadOnlyCollection<PlayerAction> Actions { get; private set; }

		internal PlayerAction listenWithAction;
		readonly List<PlayerAction> actions = new List<PlayerAction>();
		int updatedFrame = -1;

		protected PlayerActionSet()
		{
			Actions = actions.AsReadOnly();
		}

		protected PlayerAction CreatePlayerAction(string name)
		{
			return new PlayerAction(name, this);
		}

		internal void AddPlayerAction(PlayerAction action) { actions.Add(action); }

		internal bool HasBinding(BindingSource binding) { return actions.Any(a => a.HasBinding(binding)); }

		// Runs on the first read of a frame, so the actions see each frame once.
		internal void Update()
		{
			if (updatedFrame == Time.frameCount) return;
			updatedFrame = Time.frameCount;
			foreach (PlayerAction action in actions) action.UpdateState(listenWithAction == null);
			if (listenWithAction != null) listenWithAction.DetectBinding();
		}

		public void Reset()
		{
			foreach (PlayerAction action in actions) action.ResetBindings();
		}

		// One line per action: its name, then each binding as its keys joined by '+', tab-separated.
		public string Save()
		{
			return string.Join("\n", actions.Select(a => a.Save()).ToArray());
		}

		public void Load(string data)
		{
			foreach (string line in data.Split('\n'))
			{
				string[] fields = line.Split('\t');
				PlayerAction action = actions.Find(a => a.Name == fields[0]);
				if (action == null) continue;
				action.SetBindings(fields.Skip(1).Select(f => (BindingSource)new KeyBindingSource(f.Split('+').Select(k => (Key)Enum.Parse(typeof(Key), k)).ToArray())));
			}
		}
	}
}
