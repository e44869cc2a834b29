/*
 * Draws a plus-shaped cross from two Vectrosity lines near one chosen screen corner. The cross is
 * drawn each time the component is enabled, and the lines are destroyed each time it is disabled.
 * Lengths, thickness and offset are authored in units for a screen 640 pixels tall and scaled by
 * the real Screen.height. The rotation-related fields are not read here.
 */
using UnityEngine;
using System.Linq;
using Vectrosity;

public class VectorCrossTD : MonoBehaviour
{
	public enum Orientation {
		lowerleft,
		lowerright,
		upperleft,
		upperright
	}
	public Orientation orentate;
	/// <summary>
	/// linethick and linelenght are in 640-high units. Each arm reaches linelenght on both sides of
	/// the centre, so an arm is twice this long.
	/// </summary>
	public float linethick = 5;
	public float linelenght = 10;
	
	private VectorLine myLine1;
	private VectorLine myLine2;

	public Vector2 crossoffset;
	
	public Material lineMat;
	
	private Vector2[] linePoints1;
	private Vector2[] linePoints2;

	public bool continous = false;

	public bool texscale = false;
	public float texscaleNr = 10f;
	public bool animated = false;
	public float rotatespeed;
	public float rotation = 0;
	
	// Use this for initialization
	void Start ()
	{
		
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
		// Example: linelenght 10 on a 1280-pixel-tall screen gives 20 pixels, so each arm spans 40
		// pixels.
		float newlinelenght = linelenght / 640f * Screen.height;
		float newlinethick = linethick / 640f * Screen.height;
		Vector2 newcrossOffset = new Vector2(crossoffset.x / 640f * Screen.height, crossoffset.y / 640f * Screen.height); // crossoffset is controlled as it would be a 640 resolution;
		
		linePoints1 = new Vector2[2];
		linePoints2 = new Vector2[2];
		// Left corners take the x offset from 0 and right corners from Screen.width. Lower corners
		// take the y offset from 0 and upper corners from Screen.height. Example: upperright on
		// 960x640 with offset (20,20) and length 10 centres the cross at (940,620). The horizontal
		// arm then runs from x 930 to 950.
		switch (orentate) 
		{
		case Orientation.lowerleft:
			linePoints1[0] = new Vector2(newcrossOffset.x-newlinelenght, newcrossOffset.y); // the offset counts towards the start of the linelenght;
			linePoints1[1] = new Vector2(newcrossOffset.x+newlinelenght, newcrossOffset.y);
			
			linePoints2[0] = new Vector2(newcrossOffset.x, newcrossOffset.y-newlinelenght);
			linePoints2[1] = new Vector2(newcrossOffset.x, newcrossOffset.y+newlinelenght);
			break;
		case Orientation.lowerright:
			linePoints1[0] = new Vector2(Screen.width-newcrossOffset.x-newlinelenght, newcrossOffset.y); // the offset counts towards the end of the linelenght;
			linePoints1[1] = new Vector2(Screen.width-newcrossOffset.x+newlinelenght, newcrossOffset.y);
			
			linePoints2[0] = new Vector2(Screen.width-newcrossOffset.x, newcrossOffset.y-newlinelenght);
			linePoints2[1] = new Vector2(Screen.width-newcrossOffset.x, newcrossOffset.y+newlinelenght);
			break;
		case Orientation.upperleft:
			linePoints1[0] = new Vector2(newcrossOffset.x-newlinelenght, Screen.height-newcrossOffset.y); // the offset counts towards the start of the linelenght;
			linePoints1[1] = new Vector2(newcrossOffset.x+newlinelenght, Screen.height-newcrossOffset.y);
			
			linePoints2[0] = new Vector2(newcrossOffset.x, Screen.height-newcrossOffset.y-newlinelenght);
			linePoints2[1] = new Vector2(newcrossOffset.x, Screen.height-newcrossOffset.y+newlinelenght);
			break;
		case Orientation.upperright:
			linePoints1[0] = new Vector2(Screen.width-newcrossOffset.x-newlinelenght, Screen.height-newcrossOffset.y); // the offset counts towards the end of the linelenght;
			linePoints1[1] = new Vector2(Screen.width-newcrossOffset.x+newlinelenght, Screen.height-newcrossOffset.y);
			
			linePoints2[0] = new Vector2(Screen.width-newcrossOffset.x, Screen.height-newcrossOffset.y-newlinelenght);
			linePoints2[1] = new Vector2(Screen.width-newcrossOffset.x, Screen.height-newcrossOffset.y+newlinelenght);
			break;
		}
		
		// Each two-point Discrete line is one segment. The thickness is already scaled to pixels,
		// and the material is set after construction as well.
		myLine1 = new VectorLine("Straight1", linePoints1.ToList(), lineMat.mainTexture, newlinethick, LineType.Discrete, Joins.None);
		myLine1.color = Color.white;
		myLine1.material = lineMat;
		
		myLine2 = new VectorLine("Straight2", linePoints2.ToList(), lineMat.mainTexture, newlinethick, LineType.Discrete, Joins.None);
		myLine2.color = Color.white;
		myLine2.material = lineMat;
		
		// The optional texture flags are set before Draw so they apply to the first drawing.
		if(continous)
		{
			myLine1.continuousTexture = true;
			myLine2.continuousTexture = true;
		}
		if(texscale)
		{
			myLine1.textureScale = texscaleNr;
			myLine2.textureScale = texscaleNr;
		}
		
		myLine1.Draw();
		myLine2.Draw();
	}
	
	public void KillIt () 
	{
		VectorLine.Destroy (ref myLine1);
		VectorLine.Destroy (ref myLine2);
	}
}
