/*
 * Drives every HUDButton under this object through game start, reset and load, and can pin itself
 * to the left screen edge. The inited flag lets InitAndStart run the buttons once until the next
 * Reset.
 */
using UnityEngine;
using Models;

public class HUD : GameStatusListenerMonoBehaviour {

    private static HUD _instance;
    private HUDButton[] buttons;
	private bool inited;
	public bool alignleft = false;
	
	public Camera GUICam;
	
	void Awake(){
        if (_instance == null) {
            _instance = this;
        }

        // Gathered once, so buttons added later or inactive at this point are not included.
        buttons = GetComponentsInChildren<HUDButton>();
		
		if(alignleft && GUICam != null){
			// Screen point at the left edge, half height, one unit in front of GUICam; the HUD is
			// placed 100 units right of it.
			Vector3 shiftpos = GUICam.ScreenToWorldPoint(new Vector3(0,Screen.height/2.0f,1));
			gameObject.transform.position = new Vector3(shiftpos.x+100.0f,shiftpos.y, gameObject.transform.position.z);
		}
    }

    void Start() {
        SetupGameStatusListener();
    }

    void OnDestroy() {
        TearDownGameStatusListener();
    }

    public override void HandleGameStateReset() {
        Reset();
    }

    public override void HandleGameStateLoaded() {
		inited = false;
        foreach (HUDButton button in buttons) {
            button.AfterLoad();
        }
		// Marked as started so a following InitAndStart does not reset the restored buttons.
		inited = true;
    }

    public void InitAndStart() {
        if(inited)
            return;

        foreach(HUDButton button in buttons) {
            button.InitAndStart();
        }

        inited = true;
    }

    public void Reset() {
        foreach(HUDButton button in buttons) {
            button.Reset();
        }

        inited = false;
    }
    
    public static HUD Instance {
        get { return _instance; }
    }
}
