/*
 * Draws one radial Vectrosity line from an inner to an outer radius around the screen centre, at
 * the angle held in rotation. FixedUpdate can spin the line by moving its two points. RedrawIt
 * rebuilds the line at a given angle. The israndom option varies the speed, the outer radius and
 * the start angle once in Awake.
 */
using UnityEngine;
using System.Linq;
using Vectrosity;

public class VectorLineMakerTD : MonoBehaviour
{
	public float insideradius;
	public float outsideradius;
	public float linethick;
	
	
	public Material linemat;
	
	public bool continous = false;
	public bool texscale = false;
	
	public float texscalenr;
	
	private Vector2[] linepoints;
	private Vector2 center;
	
	
	private VectorLine myLine;

	private float newlinethick; 
	private float newinsideradius;
	private float newoutsideradius;
	
	public bool animated;
	public float anglespeed;
	
	private float rotation;
	
	public bool hastext;
	public string dosplaytext;
	
	public bool israndom;




	// Use this for initialization
	void Awake ()
	{
		// some prewritten values for the import;
		newlinethick = linethick / 640f * Screen.height;
		// The radii are in 640-high units and are converted to pixels once here.
		newinsideradius = insideradius / 640f * Screen.height;
		newoutsideradius = outsideradius / 640f * Screen.height;
		linepoints = new Vector2[2];
		
		
		if(israndom)
		{
			// The speed ends up between 0.5 and 1.5 times its set value. The outer radius ends up
			// somewhere between the outer and the inner radius, and rotation becomes a random
			// fraction of a turn.
			anglespeed = (anglespeed/2) + anglespeed*Random.value ;
			newoutsideradius = newoutsideradius + (newinsideradius - newoutsideradius)*Random.value;
			rotation = Random.value;
		}
	}

	void OnEnable () 
	{
		DrawIt();
	}
	
	void OnDisable () 
	{
		KillIt();
	}

	void FixedUpdate()
	{
		if (animated)
		{
			// rotation is counted in turns, and the sin/cos arguments multiply it by 2π.
			// anglespeed is turns per second, so 0.5 gives one full turn every 2 s. myLine exists
			// here because OnEnable ran DrawIt first.
			rotation = rotation + anglespeed * Time.fixedDeltaTime;
			myLine.points2[0] = new Vector2(center.x + newinsideradius * Mathf.Cos(rotation * 2f * Mathf.PI), center.y + newinsideradius * Mathf.Sin(rotation * 2f * Mathf.PI));
			myLine.points2[1] = new Vector2(center.x + newoutsideradius * Mathf.Cos(rotation * 2f * Mathf.PI), center.y + newoutsideradius * Mathf.Sin(rotation * 2f * Mathf.PI));
			// The line's own points are changed in place, since it was built from a ToList copy of the array.
			myLine.Draw();
		}
	}
	
	public void DrawIt () 
	{
		linepoints = new Vector2[2];
		// The centre is recomputed on every draw, so a redraw follows the current screen size.
		center = new Vector2(Screen.width/2f, Screen.height/2f);
		linepoints[0] = new Vector2(center.x + newinsideradius * Mathf.Cos(rotation * 2f * Mathf.PI), center.y + newinsideradius * Mathf.Sin( rotation * 2f * Mathf.PI));
		linepoints[1] = new Vector2(center.x + newoutsideradius * Mathf.Cos(rotation * 2f * Mathf.PI), center.y + newoutsideradius * Mathf.Sin( rotation * 2f * Mathf.PI));

		myLine = new VectorLine("Straight", linepoints.ToList(), linemat.mainTexture, newlinethick, LineType.Discrete, Joins.None);
		myLine.color = Color.white;
		myLine.material = linemat;

		if(continous)
		{
			myLine.continuousTexture = true;
		}
		if(texscale)
		{
			myLine.textureScale = texscalenr;
		}
		myLine.Draw();
	}
	
	public void KillIt () 
	{
		VectorLine.Destroy (ref myLine);
	}
	
	/// <summary>
	/// Destroys the current line and draws a new one.
	/// </summary>
	public void RedrawIt(float newRot)
	{
		// The new angle is kept, so animation continues from it.
		rotation = newRot;
		VectorLine.Destroy (ref myLine);
		DrawIt();
	}
	
}
