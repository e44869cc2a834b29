/*
 * Reveals and restores a fog-of-war mask, and fades the fog layer in and out. WriteAnArea raycasts
 * from a world point toward the origin onto a layer-9 mesh tagged "selector" and raises the alpha
 * of a patch in the material's _PathMask texture; Reset copies originaltexture back over it.
 * StartFog reveals areas around human-controlled nations and, after timed sound cues, fades the
 * fog material in, while EndFogOfWar fades it out over two seconds. Each of the two fades first
 * raises a short-lived flag that makes the other stop. The static Instance holds the first copy to
 * wake.
 */
using UnityEngine;
using System.Collections;
using Models;
public class WriteFogAlpha : GameStatusListenerMonoBehaviour
{
    public Camera mycam;
    public Renderer therenderer;
    public Texture2D tex;
    public Texture2D originaltexture;
    public SoundMachine sm;

    private bool coroutineexitbeforeend = false;
    private bool coroutineexitbeforestart = false;
    private static WriteFogAlpha _instance;

    void Start()
    {
		mycam = Camera.main;	
        SetupGameStatusListener();
    }
    void Awake(){
		// Only the first WriteFogAlpha to wake becomes Instance; later copies leave it unchanged,
		// and nothing here clears it.
		if ( _instance == null ) {
			_instance = this;
		}
	}

    /// <summary>
    /// Reset restores the mask at once, while the material keeps fading out over two seconds in the
    /// coroutine.
    /// </summary>
    public override void HandleGameStateStopped()
    {
        StartCoroutine(EndFogOfWar());
        this.Reset();
    }

    public override void HandleGameStateReset()
    {
        this.Reset();
    }

    /// <summary>
    /// Returns false when the ray misses layer 9, hits an object not tagged "selector", hits a
    /// collider that is not a MeshCollider (textureCoord needs one), or when the renderer, material
    /// or main texture is missing. Returns true once the patch is painted.
    /// </summary>
    public bool WriteAnArea(Vector3 worldposition)
    {
        RaycastHit rhit = new RaycastHit();

        // dit zorgt ervoor dat je raycast gewoon tot het middelpunt gaat

        LayerMask layerMask = 1 << 9;
        // The ray points along -worldposition, so it always travels toward the world origin, and
        // the mask lets it hit only layer 9.
        if (!Physics.Raycast(worldposition, -worldposition, out rhit, Mathf.Infinity, layerMask))
            return false;

        if (rhit.collider.gameObject.tag == "selector")
        {
            var renderer = therenderer;
            var collider = rhit.collider as MeshCollider;
            if (renderer == null ||
                renderer.sharedMaterial == null ||
                renderer.sharedMaterial.mainTexture == null ||
                collider == null)
                return false;



            tex = renderer.sharedMaterial.GetTexture("_PathMask") as Texture2D;
            Vector2 wt = rhit.textureCoord;
            // Turns the UV hit into pixel coordinates in the mask.
            wt.x *= tex.width;
            wt.y *= tex.height;

            // Rows run from y = -28 to +27 pixels around the hit, 56 rows in all.
            int radius = 28;
            for (int i = 0; i < radius * 2; i++)
            {
                int y = -Mathf.FloorToInt(radius) + i;
                float height = (1.0f / tex.height) * (wt.y + y);
                // For the row's normalized height v, lat = sqrt(1 - (2v - 1)^2): 1 on the
                // texture's middle row, falling to 0 at the top and bottom. disp grows as lat
                // falls, and it widens the row by disp * tex.width pixels. For example, v = 0.9
                // gives lat = 0.6 and disp = 0.4^1.6 ≈ 0.23.
                float lat = 1 - (Mathf.Pow((height - 0.5f) * 2, 2));
                lat = Mathf.Sqrt(lat);

                float disp = Mathf.Abs(lat - 1);
                disp = Mathf.Pow(disp, 1.6f);


                for (int j = 0; j < Mathf.RoundToInt(radius * 2 + disp * tex.width / 1); j++)
                {
                    // The row starts half of the extra width further left, so the patch stays
                    // centred on the hit.
                    int x = -Mathf.FloorToInt(radius) - Mathf.FloorToInt(disp * tex.width / 2) + j;
                    // Horizontal offsets are shrunk by lat^1.5 before the distance test, so the
                    // patch covers more pixels across as rows move away from the middle.
                    float distance = Mathf.Sqrt(Mathf.Pow(y, 2) + Mathf.Pow(x * Mathf.Pow(lat, 1.5f), 2));


                    // distance / radius: 0 at the hit and 1 at 28 pixels out.
                    float alpha = (1f / radius) * distance;

                    
                    int xCoordinate = Mathf.RoundToInt(wt.x + x);
                    int yCoordinate = Mathf.RoundToInt(wt.y + y);
                  

                        // Coordinates that run off an edge wrap to the opposite side; for example,
                        // x = -3 on a 1024-wide texture becomes 1021.
                        if (xCoordinate < 0)
                            xCoordinate += tex.width;
                        if (yCoordinate < 0)
                            yCoordinate += tex.height;


                        if (xCoordinate > tex.width)
                            xCoordinate -= tex.width;
                        if (yCoordinate > tex.height)
                            yCoordinate -= tex.height;
                    



                    Color orgcol = tex.GetPixel(xCoordinate, yCoordinate);
                    Color newcol;
                    // Inside 0.95 the pixel alpha becomes 1. In the rim between 0.95 and 1 it
                    // gains 1 - (alpha - 0.95) * 20, capped at 1; distance 27 gives alpha ≈ 0.964
                    // and adds about 0.71. At exactly 0.95, and from 1 outward, the pixel keeps
                    // its alpha.
                    if (alpha < 0.95f)
                    {
                        newcol = new Color(orgcol.r, orgcol.g, orgcol.b, 1);
                    }
                    else if (alpha > 0.95f && alpha < 1)
                    {
                        newcol = new Color(orgcol.r, orgcol.g, orgcol.b, Mathf.Min(1f - (alpha - 0.95f) * 20 + orgcol.a, 1));
                    }
                    else
                        newcol = new Color(orgcol.r, orgcol.g, orgcol.b, orgcol.a);

                    // Only changed pixels are written, and the single Apply after the loops
                    // uploads them all.
                    if (newcol != orgcol)
                    {

                        tex.SetPixel(xCoordinate, yCoordinate, newcol);
                    }
                }
            }
            tex.Apply();


            return true;
        }

        return false;
    }

    /// <summary>
    /// Dit is om terug naar originele fog textuur te gaan
    /// </summary>
    public void Reset()
    {
		// Does nothing while tex is unset; WriteAnArea sets it from the material. Pixels are
		// copied over the full size of originaltexture.
		if(tex) {
			for (int i = 0; i < originaltexture.width; i++)
			{
				for (int j = 0; j < originaltexture.height; j++)
				{
					tex.SetPixel(i, j, originaltexture.GetPixel(i, j));
				}
			}
			tex.Apply();
		}
    }
	//Necessary for reset to work on windows!
    void OnApplicationQuit()
    {
        this.Reset();
    }

    /// <summary>
    /// The fog alpha is zeroed first, then each human alliance's nation is revealed from a point
    /// 100 units along its up axis. After a one-second wait, four loops of about one second each
    /// end with sound cues 6, 6, 6 and 7. The renderer is then enabled and alpha rises from 0 to 1
    /// over one second. If EndFogOfWar starts meanwhile, alpha is set to 1 and this coroutine
    /// stops.
    /// </summary>
    public IEnumerator StartFog()
    {       
        StartCoroutine(this.CoroutineKillerStart());

        therenderer.sharedMaterial.color = new Color(therenderer.sharedMaterial.color.r, therenderer.sharedMaterial.color.g, therenderer.sharedMaterial.color.b, 0f);

        NationModel mt = null;
        foreach (NationView nv in GameModel.UnityNationViews)
        {
            mt = nv.GetModel();
            if (mt.Alliance != null && mt.Alliance.IsHuman)
            {
                WriteAnArea(mt.Position + mt.Transform.up * 100);

            }
        }

        Color originalcolor = therenderer.material.color;


        yield return new WaitForSeconds(1f); //do nothing, wait for zephyr effect

        // Each pass waits one frame and adds that frame's deltaTime, so the loop lasts about one
        // second of scaled time.
        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 1f);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(6);

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 1f);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(6);

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 1f);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(6);

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 1f);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(7);
        therenderer.enabled = true;

        float time = 0.0f;

        while (time < 1.0f * 1f)
        {
            if (coroutineexitbeforeend)
            {
                therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 1f);
                yield break;
            }
            therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, (time / 1f) * 1); ;
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

    }

    /// <summary>
    /// Plays the same timed sound sequence as StartFog without touching the material, and is
    /// stopped by the same flag.
    /// </summary>
    public IEnumerator JustPlayFogSound()
    {
        yield return new WaitForSeconds(1f); //do nothing, wait for zephyr effect

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(6);

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(6);

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(6);

        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            if (coroutineexitbeforeend)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        this.sm.StartExternalSoundPlay(7);
    }

    /// <summary>
    /// Alpha follows 1 - time / 2 from 1, whatever the current alpha is, down to 0 over two
    /// seconds, and then the renderer is disabled. If StartFog starts meanwhile, alpha is set to 0,
    /// the coroutine stops and the renderer stays enabled.
    /// </summary>
    public IEnumerator EndFogOfWar()
    {
        StartCoroutine(this.CoroutineKillerEnd());

        float time = 0.0f;

        Color originalcolor = therenderer.sharedMaterial.color;


        while (time < 2.0f)
        {
            if (coroutineexitbeforestart)
            {
                therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 0f);
                yield break;
            }
            therenderer.sharedMaterial.color = new Color(originalcolor.r, originalcolor.g, originalcolor.b, 1f - (time / 2f));
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        therenderer.enabled = false;

    }

    /// <summary>
    /// Keeps coroutineexitbeforeend raised for 0.2 * timeScale seconds of scaled time, which is
    /// about 0.2 real seconds. Any StartFog or JustPlayFogSound loop that checks the flag in that
    /// window stops.
    /// </summary>
    public IEnumerator CoroutineKillerEnd()
    {
        this.coroutineexitbeforeend = true;
        yield return new WaitForSeconds(0.2f * Time.timeScale);
        this.coroutineexitbeforeend = false;
    }

    /// <summary>
    /// Counterpart raised by StartFog. EndFogOfWar checks this flag.
    /// </summary>
    public IEnumerator CoroutineKillerStart()
    {
        this.coroutineexitbeforestart = true;
        yield return new WaitForSeconds(0.2f * Time.timeScale);
        this.coroutineexitbeforestart = false;
    }

    public static WriteFogAlpha Instance
    {
        get
        {
            return _instance;
        }
    }

}
