using UnityEngine;
using System.Linq;
using Vectrosity;

public class VectorNAPNode : MonoBehaviour {

	


	private VectorLine myLine;
		
		//The Texture if its needed
		public Material lineMat;
		//Line Thickness
		public float linethick = 2.0f;
		//Points
		private Vector2[] linePoints;
		//Optional Texture Scaling
		public bool texscale;
		public float texscaleNr = 10.0f;
		//Optional Continues Texture
		public bool continous = true;
		//Animated UV Mapping
		public bool animated;

		void  Awake () {
		}
		
		/// <summary>
		/// Each enable creates a new line and each disable destroys it, so toggling the object
		/// rebuilds the line.
		/// </summary>
		void OnEnable() {
			DrawIt();
		}

		void OnDisable() {
			KillIt();
		}

		public void DrawIt() {
			//Set the points
			linePoints = new Vector2[2];			
			linePoints[0] = new Vector2(0f, 0f);
			// Both end points are fixed, so every node draws the same diagonal line.
			linePoints[1] = new Vector2(100f, 100f);
			

			// Reads lineMat.mainTexture, so lineMat must be assigned before the object is enabled.
			myLine = new VectorLine("line1", linePoints.ToList(), lineMat.mainTexture, linethick, LineType.Continuous, Joins.None);
			//Set a color for the line
			myLine.color = Color.white;
			//Set the material
			myLine.material = lineMat;	

			//Set some options if we want them.
			if (continous) {
				myLine.continuousTexture = true;
			}
			if (texscale) {
				myLine.textureScale = texscaleNr;
			}
			//Draw the line
			myLine.Draw();
		}

		public void KillIt() {
			VectorLine.Destroy (ref myLine);
		}
}
