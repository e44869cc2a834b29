/*
 * Fades the alpha of one Image, Text or material along a sine wave, recomputed every
 * refreshframe-th fixed step, while its red, green and blue channels are kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect_Blinkit : MonoBehaviour {

	public bool randomstart = true;
    public bool isQuad = true;
    public bool isImage = false;
	public bool isText = false;
    public float interwall = 2F;
	public float blinkbreak = 1F;
	public Material theQuad;
	public Image theImage;
	public Text theText;
	public int refreshframe = 5;
    public float strenght = 0.3F;

	private int framecounter;
	private float total;

	// Use this for initialization
	void Start () {
	
		if(randomstart == true) {

		}
		total = interwall + blinkbreak;
	}
	
	// Update is called once per frame
	void FixedUpdate () {

		framecounter++;
		// refreshframe must be non-zero, since a zero makes this modulo throw.
		if(framecounter % refreshframe == 0) {
			var sine = Mathf.Sin (Time.time * interwall);
			// With the defaults total is 3, so the alpha runs from -1.2 to 0.6 over a period of
			// about 3.14 seconds, staying at or below zero for most of it.
			sine = (sine * total) - blinkbreak;

			// Only the first set flag in the order image, text, quad is used.
			if(isImage == true) {
				theImage.color = new Color(theImage.color.r,theImage.color.g,theImage.color.b,(( sine)*strenght));
			}else if(isText == true) {
				theText.color = new Color(theText.color.r,theText.color.g,theText.color.b,(( sine)*strenght));
			}else if(isQuad == true) {
				theQuad.color = new Color(theQuad.color.r,theQuad.color.g,theQuad.color.b,(( sine)*strenght));
			}
			
		}
	}
}
