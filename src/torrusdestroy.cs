/*
 * After a delay, grows the object from startscale to endscale over time seconds. It fades the
 * material's _Color alpha in over the first 20% and out after 70%. After endtimebuffer it either
 * destroys the object or snaps it to endscale and stops. The alpha changes are skipped when the
 * material has no _Color. Reading Renderer.material gives this renderer its own material copy.
 */
using UnityEngine;

public class torrusdestroy : MonoBehaviour {
	
	public float startscale;
	public float endscale;
	public float time;
	public float timebuffer;
	public float endtimebuffer;
	private float starttime = 0;
	public bool destroyOnEnd = true;
	private bool doUpdate = true;

	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(doUpdate)
		{
			if(timebuffer>0f)
			{
				timebuffer = timebuffer - Time.deltaTime;
				// When the delay runs out, the object is reset to zero alpha and startscale. If
				// timebuffer starts at 0 this branch never runs.
				if( timebuffer <= 0)
				{
					if(GetComponent<Renderer>().material.HasProperty("_Color"))
					{
						Color temp = GetComponent<Renderer>().material.GetColor("_Color");
						temp = new Color(temp.r, temp.g, temp.b, 0);
						GetComponent<Renderer>().material.SetColor("_Color", temp);
					}
					transform.localScale = new Vector3(startscale, startscale, startscale);
				}
			}
			else if(starttime < time)
			{
				starttime = starttime + Time.deltaTime;
				float difference = endscale-startscale;
				transform.localScale = new Vector3((difference / time)*starttime+startscale, (difference / time)*starttime+startscale, (difference / time)*starttime+startscale);
				float val = (1.0f / time) * starttime;
				if(val < 0.2f)
				{
					if(GetComponent<Renderer>().material.HasProperty("_Color"))
					{
						Color temp = GetComponent<Renderer>().material.GetColor("_Color");
						// The alpha rises as val*5. Example: time 2 and starttime 0.2 give val 0.1
						// and alpha 0.5. Between 0.2 and 0.7 the alpha is left as it is.
						temp = new Color(temp.r, temp.g, temp.b, val*5f);
						GetComponent<Renderer>().material.SetColor("_Color", temp);
					}
				}
				if(val > 0.7f)
				{
					if(GetComponent<Renderer>().material.HasProperty("_Color"))
					{
						Color temp = GetComponent<Renderer>().material.GetColor("_Color");
						// The alpha falls from about 1 at val 0.7 to 0 at val 1.
						temp = new Color(temp.r, temp.g, temp.b, ( 1 - val) * 3.33f);
						GetComponent<Renderer>().material.SetColor("_Color", temp);
					}
				}
			}
			else if(endtimebuffer>0f)
			{
				endtimebuffer = endtimebuffer - Time.deltaTime;
			}
			else if(destroyOnEnd)
			{
				Destroy(gameObject);
			}
			else
			{
				// The object snaps to the exact endscale because the last growth frame can
				// overshoot it. Clearing doUpdate stops all later work.
				transform.localScale = new Vector3(endscale, endscale, endscale);
				doUpdate = false;
			}
		}
	}
}
