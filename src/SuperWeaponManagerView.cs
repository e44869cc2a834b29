/*
 * Unity component behind the super-weapon manager. On enable it creates or reuses a
 * SuperWeaponManagerModel, registers itself as the model's view, and maps the
 * SuperWeaponController children of "HUD" to slots by their SlotInt. Research and build timers run
 * as coroutines that call model.OnProgressDone when their time elapses. HUD calls go to the slot's
 * button only when the model is human and the button exists. The shared coroutineexit flag, raised
 * briefly by CoroutineKiller on game stop or model reset, makes running timers exit without
 * finishing.
 */
using UnityEngine;
using System;
using System.Collections;
using AI;
using Models;
using System.Collections.Generic;

public class SuperWeaponManagerView : GameStatusListenerMonoBehaviour, ISuperWeaponManagerView, IObserver {

	private SuperWeaponManagerModel model;
	private SuperWeaponController[] superWeaponControllers;
	private IHUDButton[] hudButtons;
	private bool coroutineexit = false;
	
	private void OnEnable ()
	{
		if(model == null)
		{
			model = new SuperWeaponManagerModel();
		}
		model.SetView(this);
		
		// Rebuilt on each enable. A child without an assigned slot throws here, and two children
		// on one slot leave the last one found.
		superWeaponControllers = new SuperWeaponController[2];
		hudButtons = new IHUDButton[2];
		foreach (SuperWeaponController controller in GameObject.Find("HUD").GetComponentsInChildren<SuperWeaponController>())
		{
			superWeaponControllers[controller.SlotInt] = controller;
			hudButtons[controller.SlotInt] = controller;
		}
	}

	private void OnDisable ()
	{
		model.SetView(null);		
	}
	
	private void Start ()
	{
		SetupGameStatusListener();
	}

	private void OnDestroy ()
	{
		TearDownGameStatusListener();
	}
	
	public SuperWeaponManagerModel GetModel ()
	{	
		return model;
	}

	#region ISuperWeaponManagerView implementation
	public void StartCoroutineKiller ()
	{
		StopAllCoroutines();
		StartCoroutine(CoroutineKiller());
	}
	
	public void StartProgressDelayForSlot (int slot, float startWith = 0f)
	{
		// The killer stops running timers at once, so a new or resumed timer clears the abort flag
		// and a pending CoroutineKiller does not stop it.
		coroutineexit=false;
		
		StartCoroutine(ProgressDelay(slot, startWith));
	}
	
	public void LockHudButton (int slot)
	{
		if (model.IsHuman && hudButtons[slot] != null) {
			hudButtons[slot].LockButton();
		}
	}
	
	public void DisableHudButton (int slot)
	{
		if (model.IsHuman && hudButtons[slot] != null) {
			hudButtons[slot].DisableButton();
		}
	}

	public void UnlockHudButton (int slot)
	{
		if (model.IsHuman && hudButtons[slot] != null) {
			hudButtons[slot].UnlockButton();
		}
	}

	public void ShowHudProgressbar (int slot, float totalTime, float startWith = 0f)
	{
		if (model.IsHuman && hudButtons[slot] != null) {
			hudButtons[slot].ShowProgressBar(totalTime, startWith);
		}
	}
	
	public void SetHudButtonStatusLabel (int slot, string labelText)
	{
		if (model.IsHuman && hudButtons[slot] != null) {
			superWeaponControllers[slot].SetButtonStatusLabel(labelText);
		}
	}

	public bool IsHudButtonEnabledForSlot (int slot)
	{
		// Unlike the other forwarders, this has no human or null check, so the slot's button must
		// exist.
		return hudButtons[slot].isButtonEnabled;
	}

	public void EnableHudButtonForSlot (int slot)
	{
		if (model.IsHuman && hudButtons[slot] != null) {
			hudButtons[slot].EnableButton();
		}
	}

	public void PreventControllerFromOverrideForSlot (int slot)
	{
		// Also unchecked: the controller for the slot must exist.
		superWeaponControllers[slot].StopOverride = true;
	}
	#endregion
	
	IEnumerator ProgressDelay(int slot, float startWith)
	{
		// The total time is read once at the start. For example, startWith 10 with a 30-second
		// build counts about 20 seconds of frame time.
		float progressTime = model.GetProgressTime(slot);
		bool killed = false;
		
		for (float i = startWith; i < progressTime; i += Time.deltaTime)
		{
			// Checked every frame, so a raised flag ends the timer without calling OnProgressDone.
			if(coroutineexit==true){
				Debug.Log("coroutine is killed");
				killed= true;
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		if(killed==false){
			model.OnProgressDone(slot);
	
			// Only resumed timers redraw the controller directly. Fresh ones rely on the tech
			// tree's update event.
			if (startWith > 0f)
			{
				superWeaponControllers[slot].UpdateSuperButtonState(this, new ProgressbarMenu.ProgressbarMenuFinishedArgs());
			}
		}
	}
	
	IEnumerator CoroutineKiller()
	{
		coroutineexit=true;
		// The flag stays raised for 0.2 times Time.timeScale seconds, then drops so new timers can
		// run.
		yield return new WaitForSeconds(0.2f * Time.timeScale);
		coroutineexit=false;
	}

	public override void HandleGameStateStopped ()
	{
		StartCoroutineKiller();
	}
}
