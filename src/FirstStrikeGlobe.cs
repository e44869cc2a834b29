/*
 * Draws first-strike visuals on the globe: overlays on nations outside the player's alliance,
 * coloured by how many player nations reach them, and arched trail lines from shooting nations to
 * a target. Lines become children of this object and DestroyTheLines removes them; overlays sit
 * under newOverlayHolder and are hidden at start and by DisableRenderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Models;

public class FirstStrikeGlobe : MonoBehaviour {
	
	
	public GameObject aTrail;
	public Transform newOverlayHolder;
	public Material[] dangerLevels;

	public float standardHeight = 0.01f;
	public float heightBonus = 0.02f;
	public float heightBonus2 = 0.02f;
	public float xcorrection = 0.05f;
	
	void Start(){
        Renderer[] myrenderer = newOverlayHolder.gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer test in myrenderer){
			test.enabled = false;
		}
	}
	
	public IEnumerator ColorFirstStrikeSphere(AllianceModel playerAlliance) {
        foreach (NationView aview in GameModel.UnityNationViews) {
            var onemodel = aview.GetModel();
            if (onemodel.Alliance != playerAlliance) {
			
				// Reaching nations are capped at 10 and mapped by floor(Lines/2): 3 give index 1,
				// 10 give index 5, so dangerLevels needs six materials.
				int Lines = 0;
				foreach(NationModel playern in playerAlliance.Nations) {
					if(Lines < 10 && playern.CanReachLocation(aview.transform.position)) {
							Lines++;
						}
				}
				var theoverlay = newOverlayHolder.Find(aview.gameObject.name+"_HL");
				theoverlay.GetComponent<Renderer>().enabled = true;
				theoverlay.GetComponent<Renderer>().material = dangerLevels[Mathf.FloorToInt(Lines/2.0f)];
            }
        }
        yield return new WaitForEndOfFrame();
    }
	
	
	public void DrawATarget(Vector3 targetzone, NationModel shooter) {
		DrawALine(shooter.Position, targetzone);
    }
	
	public void DrawAllFirstStrikeTargets(Vector3 targetzone, AllianceModel playerAlliance) {
		foreach(NationModel shooter in playerAlliance.Nations) {
			
			
			if(shooter.CanReachLocation(targetzone)) {
				//derivated True Position of target
				GameObject test = new GameObject();
				test.transform.position = targetzone;
				// The temporary object faces the origin, so its local x and y lie across that
				// direction; each is offset by up to 5 units to scatter line ends around the
				// target.
				test.transform.LookAt(Vector3.zero);
				test.transform.Translate(((Random.value *20.0f)-10.0f)/2.0f,((Random.value*20.0f)-10.0f)/2.0f,0.0f);
				Vector3 targetpos = test.transform.position;
				Destroy(test);
				
				DrawALine(shooter.Position, targetpos);
			}

		}
    }

	public void DrawALine(Vector3 start, Vector3 end) {
		

		GameObject tmp;
		tmp = Instantiate(aTrail, Vector3.zero, Quaternion.identity);
		tmp.transform.parent = transform;
		tmp.transform.position = start;
		tmp.name = "LineRendererObject";
		LineRenderer lineRenderer = tmp.GetComponent<LineRenderer>();

		Vector3 startpos = start;
		Vector3 endpos = end;
		Color32 colorO = Color.yellow;
		Color32 colorI = Color.blue;
		
		lineRenderer.SetColors(colorI, colorO);
		lineRenderer.SetWidth(0.2f, 0.2f);
		lineRenderer.SetVertexCount(30);
		
		
		
		
		Vector3 _linedata = start - end;
		float magnitude = _linedata.magnitude;

        for (int i = 0; i < 30; ++i) {
			float count = 0.0f + Mathf.Clamp(i * 1.0f / 29.0f,0.0f,1.0f);
			Vector3 linePos = Vector3.Lerp(startpos, endpos, count);
			// All offset terms vanish at count 0 and 1, so the arc meets both ends. Radial lift
			// peaks at the midpoint at standardHeight plus heightBonus times distance plus
			// heightBonus2 times distance squared: defaults with a distance of 10 give 0.01 + 0.2
			// + 2 = 2.21. The last term bends the line sideways along start minus end, scaled by
			// xcorrection over 76.
			Vector3 mulpos = linePos + (linePos.normalized * Mathf.Sin(count * Mathf.PI) * this.standardHeight) + (linePos.normalized * Mathf.Sin(count * Mathf.PI) * this.heightBonus * magnitude) + (linePos.normalized * Mathf.Sin(count * Mathf.PI) * this.heightBonus2 * magnitude * magnitude) + _linedata * Mathf.Cos(count * 2 * Mathf.PI+Mathf.PI/2) * this.xcorrection / (3.8f*20) * magnitude;
			lineRenderer.SetPosition(i, mulpos);
		}
	}

    public void DisableRenderer() {
        Renderer[] myrenderer = newOverlayHolder.gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer test in myrenderer){
			test.enabled = false;
		}
    }
	
	public void DestroyTheLines() {
		foreach (Transform child in transform) {
    		GameObject.Destroy(child.gameObject);
		}
	}
	
}
