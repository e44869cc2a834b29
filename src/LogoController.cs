/*
 * Shows and hides a logo kept in the first child object and plays its Animation. Instance is set
 * by the first LogoController to Awake, and later ones do not replace it.
 */
using UnityEngine;
using Models;

public class LogoController : GameStatusListenerMonoBehaviour {

	public static LogoController Instance; 
	private Animation anim;

	// Use this for initialization
	void Awake () {
        if (Instance == null) {
			Instance = this;
		}
		anim = GetComponent<Animation>();
		container = transform.GetChild(0).gameObject;
	}

	private GameObject container;
	
	public void HideLogo() {
        if (container.activeSelf)
        {
            anim.Stop();
            // Rewinding on hide means the next ShowLogo without fast-forward plays the clip from
            // its start.
            anim.Rewind();
            container.SetActive(false);
        }
    }

    public void ShowLogo(bool fastForwardAnim = false) {
        if(!container.activeSelf) {
			container.SetActive( true ); 
		}
        if (fastForwardAnim)
        {
            anim.Stop();
            // Every state jumps to normalizedTime 1, the end of its clip, before Play is called.
            foreach (AnimationState state in anim)
            {
                state.normalizedTime = 1;
            }
        }
        anim.Play();
	}
}
