/*
 * Turns this object toward the globe and switches on range circles and their shadow objects,
 * either step by step through a coroutine or all at once for one chosen index. The circles are
 * vectorcircle components, so enabling one draws its line. Disabling this component disables every
 * circle, which removes the lines.
 */
using UnityEngine;
using System.Collections;

public class ringadjuster : MonoBehaviour {

  public Transform theEarth;
  public SphereLinerenderer[] thelines;
  public vectorcircle[] circles;
  public GameObject[] shadows;

  public Material bluematerial;

  public Material orangematerial;
    
    
  // Use this for initialization
  void Start () {

  }
  
    
  /// <summary>
  /// Looks the globe up by name on every call, then aims this object's forward axis at it.
  /// </summary>
  public void LookAtCore(){
  
      theEarth = GameObject.Find("finalglobe").transform;
      transform.LookAt(theEarth);
      
  }
  
  /// <summary>
  /// Meant to run through StartCoroutine. Each flag enables one ring, with the rings 0.2 seconds
  /// apart. A shadow is shown only for the outermost ring requested, and icbmup picks ring 3 over
  /// ring 2 as the third ring. For example, with one and two true and three false, ring 0 turns on
  /// without a shadow, and ring 1 turns on with shadow 1.
  /// </summary>
  public IEnumerator DrawTheLines(bool one,bool two,bool three,bool icbmup,bool color){
    
    // Sets the material before any circle is enabled, because a circle's DrawIt reads lineMat at
    // the moment it turns on.
    for(int a = 0; a<circles.Length;a++){
        circles[a].lineMat = orangematerial;
    }
   LookAtCore();
  
    if(one){
      circles[0].enabled = true;  
      if(!two && !three)
      {
        shadows[0].SetActiveRecursively(true);
        shadows[0].GetComponent<Renderer>().enabled = true;
     }
    }
   
   // WaitForSeconds counts scaled time, so the real delay stays near 0.2 seconds; at a timeScale
   // of 2 the wait is 0.4 scaled seconds, and at a timeScale of 0 it is 0.
   yield return new WaitForSeconds(0.2f * Time.timeScale);   
   
       
      if(two){
        circles[1].enabled = true;
        
          if (!three)
          {
              shadows[1].SetActiveRecursively(true);
              shadows[1].GetComponent<Renderer>().enabled = true;
          }
      }
   
   yield return new WaitForSeconds(0.2f * Time.timeScale);
     
       
      if(three){
        
          if (icbmup)
          {
              circles[3].enabled = true;
              shadows[3].SetActiveRecursively(true);
              shadows[3].GetComponent<Renderer>().enabled = true;
          }
          else
          {
              circles[2].enabled = true;
              shadows[2].SetActiveRecursively(true);
              shadows[2].GetComponent<Renderer>().enabled = true;
          }
    
      }
     
     

  }
  
  /// <summary>
  /// Enables one ring and its shadow at once; circleIndex, which defaults to 0, must be valid for
  /// both the circles and the shadows arrays.
  /// </summary>
  public void DrawTridentLines(int circleIndex = 0)
  {
      for (int a = 0; a < circles.Length; a++)
      {
          circles[a].lineMat = orangematerial;
      }
      LookAtCore();
  
     circles[circleIndex].enabled = true;
     shadows[circleIndex].SetActiveRecursively(true);
     shadows[circleIndex].GetComponent<Renderer>().enabled = true;
  }
  
  /// <summary>
  /// Disabling each circle runs that circle's OnDisable, which destroys its line; the shadow
  /// objects are left as they are.
  /// </summary>
  void OnDisable () {

  for(int a = 0; a < circles.Length;a++){
  
    circles[a].enabled = false;
  }
  
  }
  
}
