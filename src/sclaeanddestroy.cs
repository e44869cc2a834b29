/*
 * Waits timebuffer seconds, then scales the object linearly from startscale to endscale over time
 * seconds, and then destroys it. During the last 30% it fades the _TintColor alpha.
 */
using UnityEngine;

public class sclaeanddestroy : MonoBehaviour {
	
	public float startscale;
	public float endscale;
	public float time;
	private float starttime = 0;
	public float timebuffer;

	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3(startscale, startscale, startscale);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(timebuffer>0f)
		{
			timebuffer = timebuffer - Time.deltaTime;
		}
		else if(starttime < time)
		{
			starttime = starttime + Time.deltaTime;
			float difference = endscale-startscale;
			// starttime can pass time by up to one frame, so the final scale may slightly
			// overshoot endscale.
			transform.localScale = new Vector3((difference / time)*starttime+startscale, (difference / time)*starttime+startscale, (difference / time)*starttime+startscale);
			float val = (1.0f / time) * starttime;
			if(val > 0.7f)
			{
				Color temp = GetComponent<Renderer>().material.GetColor("_TintColor");
				// The alpha equals (1-val)*1.665. It is about 0.5 at val 0.7 and reaches 0 at val
				// 1.
				temp = new Color(temp.r, temp.g, temp.b, ( 1 - 1.0f * (val)) * 3.33f * 0.5f);
				GetComponent<Renderer>().material.SetColor("_TintColor", temp);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
