/*
 * Places this object around the world origin, facing it, from a pitch, a yaw and a distance, and
 * updates that pose each LateUpdate. The distance starts at 3000 and shrinks to 300, idle mode
 * spins the yaw slowly, and RotateTo eases from the current angles to fixed angles for an alliance
 * over a given number of real seconds. All three feed currentRotation and distance into Apply,
 * which alone writes the transform. Init builds a swipe recognizer whose finished swipes step the
 * menu while Select_1d is open.
 */
using System.Collections.Generic;
using Localization;
using Utils;
#pragma warning disable 0649
using Models;
#pragma warning restore 0649
using UnityEngine;
using DigitalRubyShared;

public class NationRotations : GameStatusListenerMonoBehaviour {
	
	bool rotating;
	float rotateTime, currentRotateTime;
	Vector3 targetRotation, startRotation, currentRotation;
	/// <summary>
	/// Starts at 3000; Apply draws it down to 300, or holds it at 400 while trueWinRotate is set.
	/// </summary>
	float distance;
	float zoomSpeed, rotationSpeed;
	bool idleRotate, trueWinRotate;
	Menuswitcher menuswitcher;
    public SwipeGestureRecognizer swiper;
    bool[] unlockarray;
	// Use this for initialization
	void OnEnable () {
		Init();
		menuswitcher = Shell.Instance.Menuswitcher;
		SetupGameStatusListener ();
	}
	
	void OnDisable() {
        swiper.Updated -= OnSwipe;
        swiper.Dispose();
        FingersScript.Instance.RemoveGesture(swiper);
		TearDownGameStatusListener ();
	}
	
	void LateUpdate () {
		if(rotating)
		{
			
			// t is elapsed time over duration, taken before the time advances, so the first frame
			// shows startRotation; Vector3.Lerp clamps t to 0..1.
			currentRotation = Vector3.Lerp(startRotation, targetRotation, (1/rotateTime)*currentRotateTime);
			// unscaledDeltaTime keeps the turn in real seconds, also while paused. At timeScale 2
			// a 1 s turn still takes 1 real second.
			currentRotateTime+=Time.unscaledDeltaTime;
			Apply();
			if(currentRotateTime >= rotateTime)
			{
				rotating = false;
				currentRotateTime = 0;
			}
		}
		else if(distance > 300 && !idleRotate)
		{
			Apply();
		}
		if(idleRotate){
			// Yaw drifts by rotationSpeed degrees per real second; at the default -3 a full turn
			// takes 120 s.
			currentRotation = new Vector3(currentRotation.x,currentRotation.y += Time.unscaledDeltaTime*rotationSpeed,currentRotation.z);
			Apply();
		}
		
	}
	
	void Init()
	{
		rotating = false;
		rotateTime = 0f;
		currentRotateTime = 0f;
		targetRotation = new Vector3(0,0,0);
		startRotation = new Vector3(0,0,0);
		currentRotation = new Vector3(0,0,0);
		distance = 3000;
		zoomSpeed = 3f;
		rotationSpeed = -3f; 
		idleRotate = true;
		trueWinRotate = false;
        // OnDisable removes this recognizer and unsubscribes from it; a reset while enabled
        // removes the previous one here.
        if (swiper != null) {
            swiper.Updated -= OnSwipe;
            FingersScript.Instance.RemoveGesture(swiper);
        }
        swiper = new SwipeGestureRecognizer();
        swiper.Direction = SwipeGestureRecognizerDirection.Any;
        swiper.DirectionThreshold = 1.0f; // allow a slope of up to 1.0 in either direction
        swiper.Updated += OnSwipe;
        FingersScript.Instance.AddGesture(swiper);
		unlockarray = new bool[11];
	}
	
	void Apply()
	{
		float curY = currentRotation.y;
		float curX = currentRotation.x;
		transform.rotation = Quaternion.Euler(curX,curY,0);
		// Moving distance units back along its own forward axis keeps the object aimed at the
		// origin from whatever angle was just set.
		transform.position = -1f*distance*transform.forward;
		
		if(!trueWinRotate)
		{
			if(distance > 300){
				// The zoom uses scaled time, unlike the turn and spin: at zoomSpeed 3 it is 90
				// units per second, so 3000 to 300 takes 30 s at timeScale 1.
				distance-=zoomSpeed*Time.deltaTime*30;
			}
			else if(distance < 300)
			{
				distance = 300;
				transform.position = -1f*distance*transform.forward;
			}
		}
		else{
			// Position was already set from the old distance above, so 400 shows on the next
			// Apply.
			distance = 400;	
		}
	}

     private void OnSwipe(GestureRecognizer gesture, ICollection<GestureTouch> touches)
     {
         SwipeGestureRecognizer s = gesture as SwipeGestureRecognizer;
         if (s.State == GestureRecognizerState.Began)
         {
             Debug.Log("Swipe began!");
         }
         else if (s.State == GestureRecognizerState.Executing)
         {
             Debug.Log("Swipe executing!");
         }
         else if (s.State == GestureRecognizerState.Ended)
         {
			// Began and Executing only log; a finished swipe acts only while the Select_1d menu is
			// open.
			if(menuswitcher != null && menuswitcher.currentMenu == Menuswitcher.MainMenus.Select_1d){
				if (s.EndDirection == SwipeGestureRecognizerDirection.Left || s.EndDirection == SwipeGestureRecognizerDirection.Down) {
			        menuswitcher.Do_SwipeR();
		        } else if (s.EndDirection == SwipeGestureRecognizerDirection.Right || s.EndDirection == SwipeGestureRecognizerDirection.Up) {
			        menuswitcher.Do_SwipeL();
		        }
			}
         }
     }
	
	
	/// <summary>
	/// Returns the alliance it aimed for; a value with no case keeps the previous target and
	/// returns USA. The turn lasts duration real seconds.
	/// </summary>
	public UsedAlliances.AllianceName RotateTo(UsedAlliances.AllianceName desiredalliance, float duration){
		
		UsedAlliances.AllianceName currentName = UsedAlliances.AllianceName.USA;

		switch(desiredalliance)
		{
	        case UsedAlliances.AllianceName.USA:
	            this.targetRotation = new Vector3(36.8f, 8.3f, 0);
				currentName = UsedAlliances.AllianceName.USA;
	            break;
	        case UsedAlliances.AllianceName.Brasil:
	            this.targetRotation = new Vector3(-11.2f, 36+287f, 0);
				currentName = UsedAlliances.AllianceName.Brasil;
	            break;
            case UsedAlliances.AllianceName.WesternEurope:
	            this.targetRotation = new Vector3(42.6f, 269, 0);
				currentName = UsedAlliances.AllianceName.WesternEurope;
	            break;
            case UsedAlliances.AllianceName.SouthAfrica:
				this.targetRotation = new Vector3(-25.2f, 248.2f, 0);
				currentName = UsedAlliances.AllianceName.SouthAfrica;
			    break;
			case UsedAlliances.AllianceName.Russia:
				this.targetRotation = new Vector3(55f, 360-152.2f, 0);
				currentName = UsedAlliances.AllianceName.Russia;
			    break;
	        case UsedAlliances.AllianceName.IndiaPakistan:
		        this.targetRotation = new Vector3(19.2f,360-165.4f, 0);
				currentName = UsedAlliances.AllianceName.IndiaPakistan;
		        break;
	        case UsedAlliances.AllianceName.China:
				this.targetRotation = new Vector3(32.2f,360-191.4f, 0);
				currentName = UsedAlliances.AllianceName.China;
			    break;
	        case UsedAlliances.AllianceName.NorthKorea:
		        this.targetRotation = new Vector3(37.2f,360-214.4f, 0);
				currentName = UsedAlliances.AllianceName.NorthKorea;
		        break;
	        case UsedAlliances.AllianceName.Australia:
		        this.targetRotation = new Vector3(-26.4f,137.6f, 0);
				currentName = UsedAlliances.AllianceName.Australia;
		        break;
	        case UsedAlliances.AllianceName.Israel:
		        this.targetRotation = new Vector3(33.9f,235.7f, 0);
				currentName = UsedAlliances.AllianceName.Israel;
		        break;
	        case UsedAlliances.AllianceName.Iran:
		        this.targetRotation = new Vector3(32.2f,360-142.5f, 0);
				currentName = UsedAlliances.AllianceName.Iran;
		        break;
	        case UsedAlliances.AllianceName.Kazakhstan:
		        this.targetRotation = new Vector3(45.2f,360-159.5f, 0);
				currentName = UsedAlliances.AllianceName.Kazakhstan;
		        break;
		}

		rotateTime = duration;
		currentRotateTime = 0;
		startRotation = this.transform.localEulerAngles;
		// localEulerAngles gives 0..360; pitches above 180 become negative so a lerp to a target
		// such as -11.2 goes the short way, e.g. 348.8 becomes -11.2.
		if(startRotation.x > 180)
		{
			startRotation = new Vector3(startRotation.x-360, startRotation.y, startRotation.z);
		}
		// Yaw is moved by 360 to lie within 180 of the target. Example: start 350 and target 8.3
		// differ by 341.7, so start becomes -10 and the turn covers 18.3 degrees.
		if(startRotation.y - targetRotation.y > 180)
		{
			startRotation = new Vector3(startRotation.x, startRotation.y-360, startRotation.z);
		}
		if(startRotation.y - targetRotation.y < -180)
		{
			startRotation = new Vector3(startRotation.x, startRotation.y+360, startRotation.z);
		}

		rotating = true;

		return currentName;
	}
	
	public void SetZoomSpeed(float zoomSpeed)
	{
		this.zoomSpeed = zoomSpeed;
	}
	public void SetIdleRotate(bool idleRotate)
	{
		this.idleRotate = idleRotate;
	}
	
	/// <summary>
	/// Also stops the zoom step in Apply.
	/// </summary>
	public void SetTrueWinRotate(bool trueWinRotate)
	{
		this.trueWinRotate = trueWinRotate;
	}
    public override void HandleGameStateReset ()
    {
        Init ();
    }
	
}
