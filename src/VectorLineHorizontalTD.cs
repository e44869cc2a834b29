/*
 * Draws one straight Vectrosity line between a start point and an end point when the component is
 * enabled, and destroys it when disabled.
 */
using UnityEngine;
using System.Linq;
using Vectrosity;

public class VectorLineHorizontalTD : MonoBehaviour
{

	public float start_width;
	public float start_height;
	public float end_width;
	public float end_height;
	public float linethick;
	
	
	public Material linemat;
	
	public bool continous = false;
	public bool texscale = false;
	
	public float texscalenr;
	
	private Vector2[] linepoints;
	
	
	private VectorLine myLine;



	// Use this for initialization
	void Awake ()
	{
		// The inspector values are in 960x640 units and are overwritten here once with pixel
		// values. Example: start_width 480 on a 1920-wide screen becomes 960. linethick is used as
		// given, without scaling.
		start_width = start_width / 960f * Screen.width;
		start_height = start_height / 640f * Screen.height;
		end_width = end_width / 960f * Screen.width;
		end_height = end_height / 640f  * Screen.height;

		linepoints = new Vector2[2];
	}

	void OnEnable () 
	{
		DrawIt();
	}
	
	void OnDisable () 
	{
		
		KillIt();
		
	}
	
	public void DrawIt () 
	{
		linepoints = new Vector2[2];
		linepoints[0] = new Vector2(start_width, start_height);
		linepoints[1] = new Vector2(end_width, end_height);
		
		myLine = new VectorLine("Straight", linepoints.ToList(), linemat.mainTexture, linethick, LineType.Discrete, Joins.None);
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
	
	
}
