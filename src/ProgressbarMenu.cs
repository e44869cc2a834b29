/*
 * Shows a two-sprite progress bar that fills over a timer in scaled time, then hides itself and
 * raises ProgressbarMenuFinishedEvent. Reset stops a countdown early; Save stores the elapsed
 * seconds.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;


public class ProgressbarMenu : MonoBehaviour, ISaveLoad {

	public tk2dSlicedSprite back;
	public tk2dSlicedSprite front;
	float hundredpercent;
	bool coroutineexit;
	float waiting;
    
	void Start () {
		// The front sprite's width at Start is taken as 100%.
		hundredpercent = front.dimensions.x;
		Deactivate();
	}

	public void Updatepercentage(float perc){
		// perc is not clamped; with a full width of 200, 0.25 gives 50.
		front.dimensions = new Vector2(hundredpercent*perc, front.dimensions.y);
	}
	
	public void Activate(){
		front.GetComponent<Renderer>().enabled = true;
		back.GetComponent<Renderer>().enabled = true;
		Updatepercentage(0);
	}
	
	public void Deactivate(){
		front.GetComponent<Renderer>().enabled = false;
		back.GetComponent<Renderer>().enabled = false;

        if (ProgressbarMenuFinishedEvent != null)
            this.ProgressbarMenuFinishedEvent (this, new ProgressbarMenuFinishedArgs ());
	}

    public void DoCountown (float timer)
    {
        DoCountown (timer, 0);
    }
	
	public void DoCountown (float timer, float startWith) {
		// startWith lets a countdown resume partway: timer 10 and startWith 4 start the bar at
		// about 40%.
		waiting = startWith;
		coroutineexit = false;
		Activate();
		StartCoroutine(ProgressAndDeactivate(timer));
	}
	
	public IEnumerator ProgressAndDeactivate (float timer) {
		if(SaveLoad.state == SaveLoad.States.loading || Shell.Instance.Game.GetGameState() == Models.GameModel.State.Loaded){
			coroutineexit = false;
		}
		float lerp = 0;
		// A timer at or below the start value skips the loop and ends at once. The exit flag is
		// checked after each update, and leaving that way skips Deactivate and the reset of
		// waiting.
		while(waiting < timer){
			waiting+=Time.deltaTime;
			lerp = Mathf.InverseLerp(0, timer, waiting);
			Updatepercentage(lerp);
			if(coroutineexit)
				yield break;
			yield return new WaitForEndOfFrame();
		}

		Deactivate();
		waiting = 0;
	}
	
	public void Reset () {
		// Stops a running countdown at once and raises the exit flag for about 0.2 real seconds;
		// a new countdown clears it. Deactivate fires the finished event here too.
		StopAllCoroutines();
		StartCoroutine(CoroutineKiller());
		Deactivate();
	}
	
	public IEnumerator CoroutineKiller () {
		coroutineexit = true;
		yield return new WaitForSeconds(0.2f*Time.timeScale);
		coroutineexit = false;
	}

	#region SaveLoad
	public void Save (SerializationInfo info)
	{
		info.AddValue ("progress",waiting);
	}
	
	public object Load (SerializationInfo info)
	{
		return null;
		
	}
	#endregion

    #region Events
    public class ProgressbarMenuFinishedArgs : EventArgs {
    }
    public event EventHandler<ProgressbarMenuFinishedArgs> ProgressbarMenuFinishedEvent;
    #endregion
}
