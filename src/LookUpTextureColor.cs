/*
 * Finds which nation lies under a screen or world point by reading the pixel colour of a
 * "selector"-tagged collider's texture where a ray hits it. Start casts onto each nation once and
 * records the colour found there for that NationView. The three cast methods then sample a later
 * hit the same way and look up the colour through GetNationForColor, returning null when no
 * selector is hit or the colour is unknown.
 */
using UnityEngine;
using System.Collections.Generic;
using Models;


public class LookUpTextureColor: MonoBehaviour {
	private Camera mycam;
	private Dictionary<Color32,NationView> colorDict;
	public LayerMask RaycastLayerMask;
	
	public Texture2D tex;
		// Use this for initialization
	void Start () {
		mycam = Camera.main;
		
		colorDict = new Dictionary<Color32,NationView>();
		RaycastHit hit;
		MeshCollider meshcol = null;
		foreach(NationView view in GameModel.UnityNationViews) {
			if(Physics.Raycast(view.GetModel().Position+100*view.GetModel().Transform.up, -view.GetModel().Transform.up, out hit)) {
				
				if(hit.collider.gameObject.tag=="selector") {
					if(meshcol==null) {
						meshcol = hit.collider as MeshCollider;
						// Only the first selector hit sets tex, so colours for later nations are
						// read from that same texture.
						tex = hit.collider.gameObject.GetComponent<Renderer>().material.mainTexture as Texture2D;
					}
					
					Vector2 pixelUV = hit.textureCoord;
					// textureCoord runs from 0 to 1, so a u of 0.25 on a 1024-wide texture gives x
					// 256 before rounding.
					pixelUV.x *= tex.width;
	    			pixelUV.y *= tex.height;
	    			// Add throws if two nations sample the same colour, so each nation needs a
	    			// distinct colour on the texture.
	    			colorDict.Add(tex.GetPixel(Mathf.RoundToInt(pixelUV.x),Mathf.RoundToInt(pixelUV.y)),view);
				}
			}
		}
		
	}
	
	public NationModel MakeRocketColorCast(Vector3 worldposition) {
		RaycastHit hit;
		LayerMask pickupLayerMask;
				
		pickupLayerMask = (LayerMask)512;

        // Casts from the point toward the world origin with no distance limit, on the
        // RaycastLayerMask layers only.
        if (!Physics.Raycast(worldposition, -worldposition, out hit, Mathf.Infinity, RaycastLayerMask))
            return null;
			
		if(hit.collider.gameObject.tag=="selector") {
			Renderer r = hit.collider.GetComponent<Renderer>();
			MeshCollider meshCol = hit.collider as MeshCollider;
			// textureCoord is only meaningful on a MeshCollider, so a missing collider, renderer,
			// material or texture returns null.
			if(r == null || r.sharedMaterial == null || r.sharedMaterial.mainTexture == null || meshCol == null) {
				return null;
    		}
			tex = r.material.mainTexture as Texture2D;
			Vector2 pixelUV = hit.textureCoord;
			pixelUV.x *= tex.width;
	    	pixelUV.y *= tex.height;
	    	return this.GetNationForColor(tex.GetPixel(Mathf.RoundToInt(pixelUV.x),Mathf.RoundToInt(pixelUV.y)));
		}
		return null;
	}
	
	public NationModel MakeColorCast(Vector2 mouseposition, bool castForAll=false, bool ignoreOverlays=false) {
		int eggstate = 512;
		int chickenstate = 2;
		int tolayer= (eggstate | chickenstate);
		
		RaycastHit hit;
		Physics.Raycast(mycam.ScreenPointToRay(mouseposition), out hit, Mathf.Infinity, RaycastLayerMask);
		
		// With castForAll, the hit farthest from the world origin wins: among hits at squared
		// distances 90 and 100, the one at 100 replaces the single-ray hit. Hits on layer 11 are
		// skipped when ignoreOverlays is set.
		if(castForAll) {
			RaycastHit[] checknext = 
				Physics.RaycastAll(mycam.ScreenPointToRay(mouseposition), Mathf.Infinity, RaycastLayerMask);
			float boost=0;
			if(checknext.Length>0) {
				foreach (RaycastHit nexthit in checknext)
				{
	    			if(!ignoreOverlays || nexthit.collider.gameObject.layer!=11) {
						if(nexthit.point.sqrMagnitude>boost) {
							boost = nexthit.point.sqrMagnitude;
							hit = nexthit;
						}
					}
				}
			}
		}
		
		if(hit.collider!=null &&  hit.collider.gameObject.tag=="selector") {
			Renderer r = hit.collider.GetComponent<Renderer>();
			MeshCollider meshCol = hit.collider as MeshCollider;
			if(r == null || r.sharedMaterial == null || r.sharedMaterial.mainTexture == null || meshCol == null) {
				return null;
    		}
			tex = r.material.mainTexture as Texture2D;
			Vector2 pixelUV = hit.textureCoord;
			pixelUV.x *= tex.width;
	    	pixelUV.y *= tex.height;
	    	
	    	return this.GetNationForColor(tex.GetPixel(Mathf.RoundToInt(pixelUV.x),Mathf.RoundToInt(pixelUV.y)));
		}
		return null;
	}
	
	public NationModel MakeColorCastFromWorld(Vector3 worldposition) {
		int eggstate = 512;
		int chickenstate = 2;
		int tolayer= (eggstate | chickenstate);
		
		RaycastHit hit;
		
		// Casts toward the world origin like MakeRocketColorCast, but only reaches 500 units.
		Ray ray = new Ray(worldposition, worldposition.normalized*-1);
		if(!Physics.Raycast(ray, out hit, 500f,RaycastLayerMask))
			return null;
		
		if(hit.collider.gameObject.tag=="selector") {
			Renderer r = hit.collider.GetComponent<Renderer>();
			MeshCollider meshCol = hit.collider as MeshCollider;
			if(r == null || r.sharedMaterial == null || r.sharedMaterial.mainTexture == null || meshCol == null) {
				return null;
    		}
			tex = r.material.mainTexture as Texture2D;
			Vector2 pixelUV = hit.textureCoord;
			pixelUV.x *= tex.width;
	    	pixelUV.y *= tex.height;
	    	
	    	return this.GetNationForColor(tex.GetPixel(Mathf.RoundToInt(pixelUV.x),Mathf.RoundToInt(pixelUV.y)));
		}
		return null;
	}
	
	private NationModel GetNationForColor(Color color) {
		NationModel nation = null;
		
		NationView view = null;
		// The sampled Color is converted to Color32 for the lookup, so it must match a recorded
		// colour exactly in all four channels.
		colorDict.TryGetValue(color,out view);
		
		if(view!=null) {
			nation = view.GetModel();
		}
		
		return nation;
	}
}
