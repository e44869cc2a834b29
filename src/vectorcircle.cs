/*
 * Draws a 3D circle line with Vectrosity around this object's position, facing its forward axis,
 * while the component is enabled, and destroys the line when it is disabled. Update rebuilds the
 * circle every frame so that it follows the object, and AdjustRadius scales the radius from the
 * value captured at Start.
 */
using UnityEngine;
using Vectrosity;
using System.Linq;

public class vectorcircle : MonoBehaviour {

  private bool activated;
  private VectorLine myLine;
  public Material lineMat;
  public float lineradius = 4.0f;
  public float linethick = 5.0f;
  Vector3[] linePoints;
  /// <summary>
  /// Set in Start, which Unity runs after the first OnEnable, so calling AdjustRadius before Start
  /// gives a radius of zero.
  /// </summary>
  private float originalradius;

  public bool skaletexture = true;
  public float scaler = 1.0f;
  
  // Use this for initialization
  void Start () {
    originalradius = lineradius;
  
  }
  
  // Update is called once per frame
  void Update () {
        if(activated){
          // Recomputes the circle's points with 50 segments on every frame while a line exists.
          myLine.MakeCircle(transform.position, transform.forward, lineradius, 50);

        }
  }

  void OnEnable(){
    DrawIt();
    
  }
    
  void OnDisable(){
    KillIt();
  }
    
  
  public void DrawIt(){
    // Holds 51 points, one more than the 50 segments that MakeCircle uses.
    linePoints = new Vector3[51];
    myLine = new VectorLine("Circle", linePoints.ToList(), lineMat.mainTexture, linethick, LineType.Continuous, Joins.Fill);

    myLine.color = Color.white;
    myLine.material = lineMat; 
    myLine.MakeCircle (transform.position, transform.forward, lineradius, 50);
    if(skaletexture){
      myLine.textureScale = scaler;
    }

    myLine.Draw3DAuto();
    activated = true;
  }
  
  
  public void KillIt(){
    // Clears myLine by reference and drops activated, so Update and AdjustRadius stop touching the
    // line.
    VectorLine.Destroy(ref myLine);
    activated = false;
  }

  /// <summary>
  /// Scales from originalradius rather than the current radius, so calls don't compound: with an
  /// original radius of 4 and an adjuster of 1.5, the result is 6, and a second call with 1.5 still
  /// gives 6.
  /// </summary>
  public void AdjustRadius(float adjuster){
    lineradius =  originalradius * adjuster;
    if(myLine != null){
      myLine.MakeCircle(transform.position, transform.forward, lineradius, 50);
      myLine.Draw3D();
    }
  }


}
