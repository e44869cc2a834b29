// Stand-in for the Fingers gestures asset's FingersScript (DigitalRubyShared): the scene singleton that feeds its gestures the touches, or the left mouse button as a touch, from UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
	public class FingersScript : MonoBehaviour
	{
		static FingersScript instance;
		readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();

		public static FingersScript Instance
		{
			get
			{
				if (instance == null) instance = FindObjectOfType<FingersScript>();
				if (instance == null) instance = new GameObject("FingersScript").AddComponent<FingersScript>();
				return instance;
			}
		}

		public void AddGesture(GestureRecognizer gesture)
		{
			if (!gestures.Contains(gesture)) gestures.Add(gesture);
		}

		public void RemoveGesture(GestureRecognizer gesture)
		{
			gestures.Remove(gesture);
		}

		void Update()
		{
			// Only touches and the left mouse button are fed to the gestures here; the asset also
			// turns the mouse wheel, with a modifier key held, into simulated pinch and rotate
			// touches.
			if (Input.touchCount > 0)
			{
				foreach (Touch touch in Input.touches) Feed(touch.fingerId, touch.position, touch.phase);
			}
			else if (Input.GetMouseButtonDown(0)) Feed(0, Input.mousePosition, TouchPhase.Began);
			else if (Input.GetMouseButtonUp(0)) Feed(0, Input.mousePosition, TouchPhase.Ended);
			else if (Input.GetMouseButton(0)) Feed(0, Input.mousePosition, TouchPhase.Moved);
		}

		void Feed(int id, Vector2 position, TouchPhase phase)
		{
			GestureTouch touch = new GestureTouch(id, position.x, position.y);
			foreach (GestureRecognizer gesture in gestures.ToArray()) gesture.ProcessTouch(touch, phase);
		}
	}
}
