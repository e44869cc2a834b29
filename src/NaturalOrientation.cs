/*
 * Integer codes for orientation, rotation steps and portrait or landscape states. They are mutable
 * statics, and some share values, such as ROTATION_90 and PORTRAIT_UPSIDEDOWN, which are both 1.
 */
using UnityEngine;

public class NaturalOrientation{

    public static int ORIENTATION_PORTRAIT = 1;
    public static int ORIENTATION_LANDSCAPE = 2;
    public static int ORIENTATION_UNDEFINED = 0;
    public static int ROTATION_90 = 1;
    public static int ROTATION_180 = 2;
    public static int ROTATION_270 = 3;
    public static int ROTATION_0 = 0;
    public static int PORTRAIT_UPSIDEDOWN = 1;
    public static int PORTRAIT = 0;

    public static int LANDSCAPE = 2;

    public static int LANDSCAPE_LEFT = 3;
}
