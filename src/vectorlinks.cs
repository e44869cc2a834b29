using UnityEngine;
using System.Linq;
using Vectrosity;

public class vectorlinks : MonoBehaviour {

  public VectorLine myLine;
  public Material lineMat;
  public float linethick = 5.0f;
  public Vector3[] linePoints = new Vector3[2];
 
  public Transform[] targets;
 
  // Use this for initialization
  void Start () {
  }
    

    
    
    public void DrawTheLine(Vector3[] vectorarray){
      
      // Copies into a fresh array so linePoints never shares the caller's array.
      linePoints = new Vector3[vectorarray.Length];

      for(int a = 0; a< linePoints.Length;a++){

        linePoints[a] = vectorarray[a];

      }

      
      

      // Each call replaces the previous line, which is destroyed first, so myLine holds the only one for DestroyTheLine.
      VectorLine.Destroy(ref myLine);
      myLine = new VectorLine("MyLine", linePoints.ToList(), lineMat.mainTexture, linethick);
      myLine.color = Color.cyan;
      myLine.material = lineMat;
      
      myLine.Draw3DAuto();
      
      
    }
    
    public void DestroyTheLine(){
      VectorLine.Destroy(ref myLine);
    }
    
    
}
