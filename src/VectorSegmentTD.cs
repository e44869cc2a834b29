/*
 * Draws a screen-centred arc and optional radial spokes with Vectrosity, all sized against a
 * 640-pixel-high reference screen. Enabling runs DrawIt, which builds the arc line and hands off
 * to Initialise. Initialise shapes and draws the arc, then rebuilds one spoke for each angle in
 * singlelines. The scaled radius and thickness are shared fields that DrawALine reads, so they
 * must be set before any spoke is drawn. Disabling destroys the arc and every spoke.
 */
using UnityEngine;
using Vectrosity;
using System.Linq;

public class VectorSegmentTD : MonoBehaviour
{
    VectorLine myLine;
    public Material lineMat;     //put your texture/glow here!!
    Vector2[] linePoints;
    public Color myColor;
    public float lineradius = 4;
    public float linesendradius = 160; //radius the back lines will go into
    public float segmentDegree;  //offset + segmentDegree is end 0 degree North
    public float linethick = 5;
    float newlineradius;
    float newlinethick;
    public float offset;
    public bool continous;
    public bool texscale;
    public float texscaleNr = 10;
    public bool animated;
    public float rotatespeed;
    public float rotation;
    VectorLine[] lineArray = new VectorLine[0];
    public bool hasLines = true;
    public float[] singlelines;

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
            // Animated mode rescales to the current screen height every fixed step, then reshapes
            // the arc and rebuilds the spokes.
            newlineradius = lineradius / 640f * Screen.height;
            newlinethick = linethick / 640f * Screen.height;
            Initialise();
        }
    }

    public void DrawIt()
    {
        linePoints = new Vector2[51];
        // Sizes are authored for a 640-pixel-high screen; for example, lineradius 4 on a
        // 1280-pixel-high screen gives 8 pixels.
        newlineradius = lineradius / 640f * Screen.height;
        newlinethick = linethick / 640f * Screen.height;
        // Holds 51 points; their positions are filled in by MakeArc in Initialise.
        myLine = new VectorLine("Arc", linePoints.ToList(), lineMat.mainTexture, newlinethick, LineType.Continuous, Joins.Fill);
        myLine.color = myColor;
        myLine.material = lineMat;
        if (continous) myLine.continuousTexture = true;
        if (texscale) myLine.textureScale = texscaleNr;
        // Initialise needs newlineradius and newlinethick, which are set above.
        Initialise();

    }
    public VectorLine DrawALine(float rotation)
    {
        Vector2[] linePoints;
        linePoints = new Vector2[2];
        Vector2 myCenter = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
        // Turns compass degrees into a fraction of a turn counterclockwise from the x axis: 0
        // becomes 0.25 (straight up) and 90 becomes 0 (pointing right), so angles grow clockwise
        // from north.
        rotation = 0.25f - (rotation / 360);
        // Each spoke runs outward from the arc radius to linesendradius, both scaled by screen
        // height.
        float linesendLenght = linesendradius / 640f * Screen.height;
        linePoints[0] = new Vector2(myCenter.x + newlineradius * Mathf.Cos(rotation * 2 * Mathf.PI), myCenter.y + newlineradius * Mathf.Sin(rotation * 2 * Mathf.PI));
        linePoints[1] = new Vector2(myCenter.x + linesendLenght * Mathf.Cos(rotation * 2 * Mathf.PI), myCenter.y + linesendLenght * Mathf.Sin(rotation * 2 * Mathf.PI));
        // A discrete two-point line, drawn at once and returned so the caller can destroy it
        // later.
        VectorLine mySingleLine = new VectorLine("Straight", linePoints.ToList(), lineMat.mainTexture, newlinethick, LineType.Discrete, Joins.None);
        mySingleLine.color = myColor;
        mySingleLine.material = lineMat;
        if (continous) mySingleLine.continuousTexture = true;
        if (texscale) mySingleLine.textureScale = texscaleNr;
        mySingleLine.Draw();
        return mySingleLine;
    }
    void KillTheLines()
    {
        if (lineArray != null)
        {
            for (int i = 0; i < lineArray.Length; i++)
            {
                if (lineArray[i] != null)
                {
                    VectorLine.Destroy(ref lineArray[i]);
                }
            }
            // Initialise allocates a fresh array before it draws new spokes.
            lineArray = null;
        }
    }
    public void Initialise()
    {
        // The arc spans from offset to offset + segmentDegree around the screen centre.
        myLine.MakeArc(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f), newlineradius, newlineradius, offset, offset + segmentDegree);
        myLine.Draw();
        // When hasLines is false, spokes are neither removed nor created here.
        if (hasLines)
        {
            // Every call creates new VectorLines, so the old spokes are destroyed first.
            KillTheLines();
            // There is one spoke per angle in singlelines; an empty array gives no spokes.
            lineArray = new VectorLine[singlelines.Length];
            for (int i = 0; i < lineArray.Length; i++)
            {
                lineArray[i] = DrawALine(singlelines[i]);
            }
        }
        
    }

    public void KillIt()
    {
        VectorLine.Destroy(ref myLine);
        KillTheLines();
    }

    public void RedrawIt(float startoffset, float width, Color theColor)
    {
        offset = startoffset;
        segmentDegree = width;
        myColor = theColor;

        // The current arc line is destroyed before DrawIt creates a new one.
        VectorLine.Destroy(ref myLine);
        // DrawIt rebuilds the arc with the new offset, width and colour, and Initialise then
        // redraws the spokes.
        DrawIt();
    }
}
