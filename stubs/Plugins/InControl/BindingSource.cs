// Stand-in for InControl's binding sources: BindingSource, KeyBindingSource (keys read from UnityEngine.Input), Key, InputDevice and the key listener.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
	// The modifiers come first; a modifier matches either key of its pair.
	public enum Key
	{
		Shift, Alt, Control,
		Escape, Space, Return, Tab, Backspace, UpArrow, DownArrow, LeftArrow, RightArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	// The keyboard is the only device here, so nothing reads it.
	public class InputDevice
	{
	}

	public abstract class BindingSource : InputControlSource, IEquatable<BindingSource>
	{
		public abstract string Name { get; }
		public abstract string DeviceName { get; }
		public abstract float GetValue(InputDevice inputDevice);
		public abstract bool GetState(InputDevice inputDevice);
		public abstract bool Equals(BindingSource other);

		public override bool Equals(object obj) { return Equals(obj as BindingSource); }
		public override int GetHashCode() { return Name.GetHashCode(); }

		public static bool operator ==(BindingSource a, BindingSource b)
		{
			if (ReferenceEquals(a, b)) return true;
			if ((object)a == null || (object)b == null) return false;
			return a.Equals(b);
		}

		public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }
	}

	// Pressed while all its keys are held.
	public class KeyBindingSource : BindingSource
	{
		internal readonly Key[] Keys;

		public KeyBindingSource(params Key[] keys) { Keys = keys; }

		public override string Name
		{
			get { return string.Join("+", Keys.OrderBy(k => !IsModifier(k)).Select(k => k >= Key.Key0 && k <= Key.Key9 ? (k - Key.Key0).ToString() : k.ToString()).ToArray()); }
		}

		public override string DeviceName { get { return "Keyboard"; } }
		public override float GetValue(InputDevice inputDevice) { return GetState(inputDevice) ? 1f : 0f; }
		public override bool GetState(InputDevice inputDevice) { return Keys.All(IsHeld); }

		public override bool Equals(BindingSource other)
		{
			KeyBindingSource k = other as KeyBindingSource;
			return (object)k != null && k.Keys.Length == Keys.Length && !k.Keys.Except(Keys).Any();
		}

		internal static bool IsModifier(Key key) { return key <= Key.Control; }

		internal static bool IsHeld(Key key)
		{
			switch (key)
			{
				case Key.Shift: return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
				case Key.Alt: return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
				case Key.Control: return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			}
			string name = key.ToString();
			return Input.GetKey((KeyCode)Enum.Parse(typeof(KeyCode), name.StartsWith("Key") ? "Alpha" + name.Substring(3) : name));
		}
	}

	// Waits until no key is held (as when listening starts from a click), then takes the first key pressed
	// with the modifiers held with it, and hands the binding over once that key is released.
	class KeyBindingSourceListener : BindingSourceListener
	{
		static readonly Key[] allKeys = (Key[])Enum.GetValues(typeof(Key));
		bool ready;
		KeyBindingSource found;

		public void Reset()
		{
			ready = !allKeys.Any(KeyBindingSource.IsHeld);
			found = null;
		}

		public BindingSource Listen(BindingListenOptions listenOptions, InputDevice device)
		{
			if (found != null)
			{
				if (found.GetState(device)) return null;
				BindingSource binding = found;
				Reset();
				return binding;
			}
			List<Key> held = allKeys.Where(KeyBindingSource.IsHeld).ToList();
			if (!held.Any(k => !KeyBindingSource.IsModifier(k)))
			{
				ready |= held.Count == 0;
				return null;
			}
			if (ready)
			{
				found = new KeyBindingSource(held.Where(KeyBindingSource.IsModifier).Concat(held.Where(k => !KeyBindingSource.IsModifier(k)).Take(1)).ToArray());
			}
			return null;
		}
	}
}
