/*
 * Detaches a rocket part and fades it out. StartDetach sets the drift direction, swaps to a fade
 * material, stops the exhaust particles and plays an optional sound. From then on, Update moves
 * the object and lowers its alpha each frame, then destroys it once fadetime has passed unless
 * keepGO was set.
 */
using UnityEngine;

public class Rocket_fadeintoNothingness : MonoBehaviour 
{
	bool started = false;
	public float fadestart;
	public float fadetime;
	float timecounter = 0;
	Vector3 direction;

	public Material newMaterial;
    public ParticleSystem[] exhausts;
    public AudioSource detachsound;
    /// <summary>
    /// When true, the direction passed to StartDetach is ignored and LocalDirection, turned into
    /// world space, is used.
    /// </summary>
    public bool OverideDirection = false;
    public Vector3 LocalDirection;

    /// <summary>
    /// If true, the object is not destroyed after fading and keeps moving.
    /// </summary>
    bool keepGO = false;

	public void StartDetach(Vector3 thedirection, bool _keepGO = false)
	{
        keepGO = _keepGO;

		started = true;

        if (!OverideDirection)
        {
            direction = thedirection;
        }
        else
        {
            direction = this.transform.TransformDirection(LocalDirection);
        }

        this.GetComponent<Renderer>().material = newMaterial;

        for (int i = 0; i < exhausts.Length; i++)
        {
            exhausts[i].Stop();
        }

        if (detachsound != null)
        {
            detachsound.Play();
        }

	}
	
	// Update is called once per frame
	void Update () 
	{
		if (started)
		{
			timecounter += Time.deltaTime;

            transform.Translate(direction * Time.deltaTime);

            // Alpha is 1 - timecounter/fadetime. With fadetime 2, it is 0.75 after 0.5 s and 0 at
            // 2 s.
            this.GetComponent<Renderer>().material.color = new Color(this.GetComponent<Renderer>().material.color.r, this.GetComponent<Renderer>().material.color.g, this.GetComponent<Renderer>().material.color.b, (1- ((1/fadetime) * timecounter)));

            if (timecounter > fadetime)
            {
                if (!keepGO)
                {
                    Destroy(this.gameObject);
                }
                
            }
		}
	}
}
