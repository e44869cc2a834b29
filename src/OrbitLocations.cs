/*
 * Keeps ten saved orbit-camera views, each a distance, yaw and pitch, tied to the location inputs.
 * Holding a location input for TimeToSetLocation real seconds copies the orbit's current values
 * into that slot and types out a localized notice with ShowInfo; a shorter press sends the orbit
 * to the slot unless its distance is 0. One hold timer and one saved flag are shared by all slots
 * and cleared on each release. Input handlers are added in Awake and removed in OnDestroy;
 * quick-turn inputs and RotateTo also set the orbit's ideal yaw or pitch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Localization;
using Utils.Helpers;

public class OrbitLocations: MonoBehaviour {

	public static OrbitLocations Instance;
	float currentTime;
	TBOrbitMod orbit;
	public tk2dTextMesh savedInfo;
	bool saved;
	PlayerView p;

	[Serializable]
	public struct OrbitLocationData
	{
		public float distance;
		public float yaw;
		public float pitch;
	}
	public OrbitLocationData Location1;
	public OrbitLocationData Location2;
	public OrbitLocationData Location3;
	public OrbitLocationData Location4;
	public OrbitLocationData Location5;
	public OrbitLocationData Location6;
	public OrbitLocationData Location7;
	public OrbitLocationData Location8;
	public OrbitLocationData Location9;
	public OrbitLocationData Location0;
	

    public float TimeToSetLocation = 1.0f;

    /// <summary>
    /// Types message into the mesh one character per step with a trailing '#', ends on the full
    /// text, then clears it after 2 s of scaled time. Example: "Saved" shows "#", "S#" and so on up
    /// to "Saved" in six steps. timestep is multiplied by timeScale, so each step lasts about
    /// timestep real seconds.
    /// </summary>
    public IEnumerator ShowInfo (string message, tk2dTextMesh mesh = null, float timestep = 0.02f)
    {
        if (mesh == null)
            mesh = savedInfo;
        int shownchars = 0;
        var textmessage = message;
        while (shownchars <= textmessage.Length) {
            var part = "";
            if (shownchars < textmessage.Length)
                part = textmessage.Substring (0, shownchars) + "#";
            else
                part = textmessage.Substring (0, shownchars);
            mesh.text = part;
            mesh.Commit ();
            yield return new WaitForSeconds (timestep * Time.timeScale);
            shownchars++;
        }
        yield return new WaitForSeconds (2);
        mesh.text = "";
        mesh.CheckOverset ();
    }

    // Use this for initialization
    public void Awake () {
		// The first instance to wake becomes Instance; later ones still run but are not reached
		// through it.
		if (Instance==null){ Instance = this; }
		orbit = GetComponent<TBOrbitMod>();
        RegisterLocationInputs ();

	}

    void Start() {
	     p = FindObjectOfType(typeof(PlayerView)) as PlayerView;
    }


    public void OnDestroy ()
    {
        UnregisterLocationInputs ();
    }

	void GoToLocation(OrbitLocationData loc){
		orbit.smoothMotion = true;
		orbit.IdealPitch = loc.pitch;
		orbit.IdealYaw = loc.yaw;
		orbit.IdealDistance = loc.distance;
	}
	
	/// <summary>
	/// Aims the orbit by the angles of the point; the radius is ignored, so distance is left alone.
	/// Example: a first angle of 0 rad gives yaw (0 + 90) × -1 = -90.
	/// </summary>
	public void RotateTo(Vector3 targetPos){
		orbit.smoothMotion = true;
		float r,x,y;
		Utils.Helpers.VectorHelper.CartesianToSpherical (targetPos, out r, out x, out y);
		orbit.IdealYaw = (x * Mathf.Rad2Deg + 90) * -1f;
		orbit.IdealPitch = y * Mathf.Rad2Deg;
	}
	
	void Released(ref OrbitLocationData loc){
		// Only a press shorter than TimeToSetLocation jumps, and a slot whose distance is 0, as in
		// a fresh struct, counts as unset. After a save the timer is already past the limit, so
		// that release does not jump.
		if(currentTime < TimeToSetLocation && loc.distance != 0){
			GoToLocation(loc);
		}
		saved = false;
		currentTime= 0;
	}
	/// <summary>
	/// The slot is passed by ref so the save writes to the field and not to a copy of the struct.
	/// </summary>
	void Pressing(ref OrbitLocationData loc){
		if(currentTime < TimeToSetLocation)
		{
			// Each call adds one frame's unscaled time, so the hold is measured in real seconds if
			// the input fires once per frame while held. The save comes on the first call after
			// the limit, and saved keeps it to one per hold.
			currentTime+=Time.unscaledDeltaTime;
		}
		else if(!saved)
		{
			saved = true;
			loc = new OrbitLocationData();
			loc.yaw = orbit.yaw;
			loc.distance = orbit.distance;
			loc.pitch = orbit.pitch;
			StartCoroutine( ShowInfo(LocalizationManager.getLocalizedString("FLASH_LOC_SAVED", "---"),savedInfo,.02f));
		}
	}

    #region Registering Location Inputs

    void RegisterLocationInputs ()
    {
        InputManager.OnLocation1 += onLocation1;
        InputManager.OnLocation2 += onLocation2;
        InputManager.OnLocation3 += onLocation3;
        InputManager.OnLocation4 += onLocation4;
        InputManager.OnLocation5 += onLocation5;
        InputManager.OnLocation6 += onLocation6;
        InputManager.OnLocation7 += onLocation7;
        InputManager.OnLocation8 += onLocation8;
        InputManager.OnLocation9 += onLocation9;
        InputManager.OnLocation0 += onLocation0;
        InputManager.OnQuickGlobeTurnLeft += onQuickGlobeTurnLeft;
        InputManager.OnQuickGlobeTurnRight += onQuickGlobeTurnRight;
    }

    void UnregisterLocationInputs ()
    {
        InputManager.OnLocation1 -= onLocation1;
        InputManager.OnLocation2 -= onLocation2;
        InputManager.OnLocation3 -= onLocation3;
        InputManager.OnLocation4 -= onLocation4;
        InputManager.OnLocation5 -= onLocation5;
        InputManager.OnLocation6 -= onLocation6;
        InputManager.OnLocation7 -= onLocation7;
        InputManager.OnLocation8 -= onLocation8;
        InputManager.OnLocation9 -= onLocation9;
        InputManager.OnLocation0 -= onLocation0;
        InputManager.OnQuickGlobeTurnLeft -= onQuickGlobeTurnLeft;
        InputManager.OnQuickGlobeTurnRight -= onQuickGlobeTurnRight;
    }

    private void onQuickGlobeTurnLeft (object sender, EventArgs<bool> e)
    {
        if (e.Value) {
            // Starts from the current yaw, not the pending ideal one, so a second press during a
            // move adds 92 degrees to where the orbit is now; the right turn uses -92.
            float currentIdealYaw = this.orbit.yaw;
            currentIdealYaw += 92f;
            this.orbit.smoothMotion = true;
            this.orbit.IdealYaw = currentIdealYaw;
        }
    }

    private void onQuickGlobeTurnRight (object sender, EventArgs<bool> e)
    {
        if (e.Value) {
            float currentIdealYaw = this.orbit.yaw;
            currentIdealYaw += -92f;
            this.orbit.smoothMotion = true;
            this.orbit.IdealYaw = currentIdealYaw;
        }
    }

    /// <summary>
    /// A value above 0 means held, 0 or below means released; the other nine handlers do the same
    /// for their own slot.
    /// </summary>
    private void onLocation1 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location1);
        } else {
            Released (ref Location1);
        }
    }

    private void onLocation2 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location2);
        } else {
            Released (ref Location2);
        }
    }

    private void onLocation3 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location3);
        } else {
            Released (ref Location3);
        }
    }

    private void onLocation4 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location4);
        } else {
            Released (ref Location4);
        }
    }

    private void onLocation5 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location5);
        } else {
            Released (ref Location5);
        }
    }

    private void onLocation6 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location6);
        } else {
            Released (ref Location6);
        }
    }

    private void onLocation7 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location7);
        } else {
            Released (ref Location7);
        }
    }

    private void onLocation8 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location8);
        } else {
            Released (ref Location8);
        }
    }

    private void onLocation9 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location9);
        } else {
            Released (ref Location9);
        }
    }

    private void onLocation0 (object sender, EventArgs<float> e)
    {
        if (e.Value > 0.0f) {
            Pressing (ref Location0);
        } else {
            Released (ref Location0);
        }
    }

    #endregion
	
}
