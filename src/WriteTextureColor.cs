/*
 * Paints a soft alpha patch into the main texture of therenderer's shared material. The patch is
 * placed where a ray toward the world origin meets a "selector"-tagged mesh collider on layer 9.
 * Reset copies originaltexture back pixel by pixel. That copy also runs on quit and on a game
 * state reset.
 */
using UnityEngine;

public class WriteTextureColor : Models.GameStatusListenerMonoBehaviour {
	
	public Camera mycam;
	public Renderer therenderer;
	public Texture2D tex;
	public Texture2D originaltexture;
	
	void Start() {
		mycam = Camera.main;
		SetupGameStatusListener();
		GameObject[] selectors = GameObject.FindGameObjectsWithTag("selector");
	}
	
	public bool WriteAnArea(Vector3 worldposition){
		return WriteAnVariableArea(worldposition, 17);
	}
	
	public bool WriteAnVariableArea(Vector3 worldposition, int newRadius) {
		RaycastHit hit;
		// Only colliders on layer 9 are tested.
		int layer = (1 << 9);
		Debug.DrawRay(worldposition, -worldposition, Color.red, 2f);
		// The ray starts one unit beyond worldposition along its direction and points back toward
		// the origin, up to 200 units.
		if (!Physics.Raycast( worldposition + worldposition.normalized , -worldposition, out hit, 200, layer))
			return false;
		if (hit.collider.gameObject.tag == "selector") {
			Renderer rend = therenderer;
			MeshCollider meshCollider =  hit.collider as MeshCollider;
			// A MeshCollider is required because RaycastHit.textureCoord is only filled for mesh
			// colliders.
			if ((rend == null) || (rend.sharedMaterial == null) || (rend.sharedMaterial.mainTexture == null) || meshCollider == null)
				return false;
			
			tex = rend.sharedMaterial.mainTexture as Texture2D;
			Vector2 pixelUV = hit.textureCoord;
			pixelUV.x *= tex.width;
			pixelUV.y *= tex.height;
			float radius = newRadius;
			for (int i = 0; i < radius * 2; i++) {
				int iradius = -Mathf.FloorToInt(radius) + i;
				// Each row gets a widening weight: 0 on the texture's middle row and 1 on the top
				// or bottom row, then raised to the power 1.6. Example: a row at 0.9 of the height
				// gives sqrt(1-0.64)=0.6 and |0.6-1|=0.4. 0.4^1.6≈0.23, so about 23% of the
				// texture width is added to that row.
				float částkázkoule = 1.0f / tex.height * (pixelUV.y + iradius);
				float míraroviny = Mathf.Sqrt(1 - Mathf.Pow(((částkázkoule-0.5f) * 2), 2));
				float přibývacíváha = Mathf.Abs(míraroviny-1);
				přibývacíváha = Mathf.Pow(přibývacíváha,1.6f);
				for (int j = 0; j < Mathf.RoundToInt(radius*2 + přibývacíváha*tex.width/1.0f); j++) {
					int jradius = -Mathf.FloorToInt(radius) - Mathf.FloorToInt(přibývacíváha*tex.width/2.0f)  + j;
					float distance = Mathf.Sqrt(Mathf.Pow(iradius,2) +  Mathf.Pow((jradius * (Mathf.Pow(míraroviny,1.5f))),2));
					
					// The distance is normalised to the radius. Below 0.25 the alpha becomes 0.9.
					// Up to 1.0 it falls off, plus the old alpha, capped at 0.9. Example: 0.625
					// with old alpha 0.2 gives about 0.70. The colour channels are kept.
					float valsqrt = 1.0f / radius * distance;
					int xi = Mathf.RoundToInt(pixelUV.x + jradius);
					int yi = Mathf.RoundToInt(pixelUV.y + iradius);
					// Coordinates that run past an edge wrap by one texture width or height.
					if(xi < 0) xi+=tex.width;
					if(yi < 0) yi+=tex.height;
					if(xi > tex.width) xi-=tex.width;
					if(yi > tex.height) yi-=tex.height;
					Color pixel = tex.GetPixel(xi, yi);
					Color val = Color.black;
					if(valsqrt < 0.25f) {
						val = new Color(pixel.r, pixel.g, pixel.b, 0.9f);
					} else if (valsqrt > 0.25f && valsqrt < 1.0f) {
						float difference = 1.0f - ((valsqrt - 0.25f) * 1.33f) + pixel.a;
						difference = Mathf.Min(0.9f, difference);
						val = new Color(pixel.r, pixel.g, pixel.b, difference );
						
					} else {
						val = new Color(pixel.r, pixel.g, pixel.b, pixel.a );
					}
					if(val != pixel)
						tex.SetPixel(xi, yi, val );
				}
			}
			// Apply uploads all pixel writes in one call. The method returns true whether or not
			// any pixel changed.
			tex.Apply();
			return true;
		}
		return false;
	}
	
	public void Reset() {
		if(tex) {
			for(int i = 0; i < originaltexture.width; i++ )
			{
				for(int j = 0; j < originaltexture.height; j++ )
				{
					tex.SetPixel(i, j, originaltexture.GetPixel(i,j));
				}
			}
			tex.Apply();
		}
	}
	
	void OnApplicationQuit(){
		Reset();
	}

	public override void HandleGameStateReset () 
	{
		Reset();	
	}
	
}
