// Stand-in for 2D Toolkit's tk2dUIItem: a UI item that raises its click events when the host clicks it.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;
	public event Action<tk2dUIItem> OnClickUIItem;
	// The scene's own wiring: a click also calls this method on the target's components.
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public void SimulateClick()
	{
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		if (sendMessageTarget != null && SendMessageOnClickMethodName.Length > 0)
			foreach (MonoBehaviour target in sendMessageTarget.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (target.gameObject != sendMessageTarget) continue;
				var method = target.GetType().GetMethod(SendMessageOnClickMethodName, Type.EmptyTypes);
				if (method != null) method.Invoke(target, null);
			}
	}
}
