/*
 * While launching is set, this fires a dummy rocket after each wait, from a random nation's base
 * at a random nation's position, and on a game state reset it destroys its child objects.
 */
using Models;
using UnityEngine;
using System;

public class IntroRocketLauncher : GameStatusListenerMonoBehaviour {
	public bool launching=false;
	private float timecounter = 0f;
	public float randominterval = 3f;
	public float waittime = 3f;
	
	public LookUpTextureColor texlooker;

	void Start () {
		SetupGameStatusListener();
	}
	
	
	public override void HandleGameStateReset() {
		DestroyMyRockets();
	}
	
	void Update () {
		if(launching) {
			timecounter-= Time.deltaTime;
			if(timecounter<=0) {
				// With the defaults of 3 and 3, the next shot comes 3 to 6 seconds later.
				timecounter = waittime+UnityEngine.Random.value*randominterval;
				Vector3 target = Shell.Instance.Game.GetRandomNation().Position;
				RocketBase launchbase = Shell.Instance.Game.GetRandomNation().GetRocketBase();
				launchbase.FireDummyRocket(target,Mathf.FloorToInt(UnityEngine.Random.value*3));
			}
			
			

		}
	}
	
	public void DestroyMyRockets() {
		foreach (Transform child in transform) {
				if (child) {
					GameObject.Destroy(child.gameObject);
			}
		}
	}
	
	
	
}
