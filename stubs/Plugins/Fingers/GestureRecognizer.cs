// Stand-in for the Fingers gestures asset's recognisers (DigitalRubyShared): GestureRecognizer, SwipeGestureRecognizer, GestureTouch and their enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
	public enum GestureRecognizerState { Possible, Began, Executing, Ended, Failed }

	public enum SwipeGestureRecognizerDirection { Left, Right, Down, Up, Any }

	public delegate void GestureRecognizerUpdated(GestureRecognizer gesture, ICollection<GestureTouch> touches);

	public struct GestureTouch
	{
		public readonly int Id;
		public readonly float X, Y;

		public GestureTouch(int id, float x, float y)
		{
			Id = id;
			X = x;
			Y = y;
		}
	}

	public abstract class GestureRecognizer : IDisposable
	{
		public GestureRecognizerState State { get; protected set; }
		public event GestureRecognizerUpdated Updated;

		internal abstract void ProcessTouch(GestureTouch touch, TouchPhase phase);

		protected void RaiseUpdated(GestureTouch touch)
		{
			if (Updated != null) Updated(this, new[] { touch });
		}

		public virtual void Dispose()
		{
			State = GestureRecognizerState.Possible;
		}
	}

	// A swipe is one touch whose way from start to end is at least a tenth of the screen's width and
	// DirectionThreshold times longer along one axis than along the other; it ends when the touch lifts.
	public class SwipeGestureRecognizer : GestureRecognizer
	{
		public SwipeGestureRecognizerDirection Direction { get; set; } = SwipeGestureRecognizerDirection.Any;
		public float DirectionThreshold { get; set; } = 1.5f;
		public SwipeGestureRecognizerDirection EndDirection { get; private set; }

		GestureTouch? start;

		internal override void ProcessTouch(GestureTouch touch, TouchPhase phase)
		{
			if (phase == TouchPhase.Began && start == null)
			{
				start = touch;
				State = GestureRecognizerState.Possible;
			}
			if ((phase != TouchPhase.Ended && phase != TouchPhase.Canceled) || start == null || start.Value.Id != touch.Id) return;
			// The minimum way is a tenth of the screen width and no speed is checked; the asset
			// measures it in MinimumDistanceUnits and also requires MinimumSpeedUnits.
			float dx = touch.X - start.Value.X, dy = touch.Y - start.Value.Y, min = 0.1f * Screen.width;
			start = null;
			State = GestureRecognizerState.Failed;
			if (phase == TouchPhase.Canceled) return;
			if (Mathf.Abs(dx) >= min && Mathf.Abs(dx) > Mathf.Abs(dy) * DirectionThreshold)
				EndDirection = dx < 0f ? SwipeGestureRecognizerDirection.Left : SwipeGestureRecognizerDirection.Right;
			else if (Mathf.Abs(dy) >= min && Mathf.Abs(dy) > Mathf.Abs(dx) * DirectionThreshold)
				EndDirection = dy < 0f ? SwipeGestureRecognizerDirection.Down : SwipeGestureRecognizerDirection.Up;
			else return;
			if (Direction != SwipeGestureRecognizerDirection.Any && Direction != EndDirection) return;
			State = GestureRecognizerState.Ended;
			RaiseUpdated(touch);
		}

		public override void Dispose()
		{
			start = null;
			base.Dispose();
		}
	}
}
