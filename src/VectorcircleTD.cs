/*
 * Draws a white, screen-centred circle with Vectrosity, with radius and thickness scaled from a
 * 640-pixel-high reference screen. DrawIt builds it when the component is enabled, and KillIt
 * destroys it when it is disabled. When animated, FixedUpdate rebuilds the circle every fixed step
 * with an accumulating rotation.
 */
using UnityEngine;
using Vectrosity;
using System.Linq;

public class VectorcircleTD : MonoBehaviour
{
    VectorLine myLine;
    public Material lineMat;     //put your texture/glow here!!
    Vector2[] linePoints;
    public float lineradius = 4;
    float newlineradius;
    float newlinethick;
    public float linethick = 5;
    public bool continous;
    public bool texscale;
    public float texscaleNr = 10;
    public bool animated;
    public float rotatespeed;
    public float rotation;

    void Awake()
    {

    }
    void OnEnable()
    {
        DrawIt();
    }
    void OnDisable()
    {
        KillIt();
    }

    void FixedUpdate()
    {
        if (animated)
        {
            // Rotation advances by rotatespeed per second; for example, 30 with a 0.02-second step
            // adds 0.6 each step.
            rotation += rotatespeed * Time.fixedDeltaTime;
            // Reuses the radius scaled in DrawIt rather than rescaling each step.
            myLine.MakeCircle(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f), newlineradius, 50, rotation);
            myLine.Draw();
        }
    }

    public void DrawIt()
    {
        // Holds 51 points to match the 50 segments passed to MakeCircle.
        linePoints = new Vector2[51];
        // For example, lineradius 4 on a 1280-pixel-high screen gives an 8-pixel radius.
        newlineradius = lineradius / 640f * Screen.height;
        newlinethick = linethick / 640f * Screen.height;
        myLine = new VectorLine("line1", linePoints.ToList(), lineMat.mainTexture, newlinethick, LineType.Continuous, Joins.Fill);
        myLine.color = Color.white;
        myLine.material = lineMat;
        myLine.MakeCircle(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f), newlineradius, 50);
        if (continous) myLine.continuousTexture = true;
        if (texscale) myLine.textureScale = texscaleNr;
        myLine.Draw();
    }


    public void KillIt()
    {
        VectorLine.Destroy(ref myLine);
    }
}
