/*
 * Static easing curves that move a value from b by change c as time t runs from 0 to duration d:
 * exponential and quadratic ones ease in and out around d/2, and one is straight.
 */
using UnityEngine;

public class Easingfunctions : MonoBehaviour {
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
		
	public static float ExpoEaseInOut(float t,float b , float c, float d)
	{
		if (t==0)
			return b;
		else if (t==d)
			return b+c;
		else if ((t/=d/2) < 1) 
			return c/2 * Mathf.Pow(2, 10 * (t - 1)) + b;
		
		return c/2 * (-Mathf.Pow(2, -10 * --t) + 2) + b;
	}

	public static float QuadEaseInOut(float t,float b , float c, float d) {
		if ((t/=d/2f) < 1)
			return c/2f*t*t + b;
		return -c/2f * ((--t)*(t-2) - 1) + b;
	}
	public static float Linear(float t,float b , float c, float d) {
		return c*t/d + b;
	}
}
