/*
 * Moves a satellite model over the globe by turning two hinge transforms whose starting angles
 * come from a target nation and a shooting alliance. Update plays a two-second grow-in, then
 * detaches a pod and enters the ready state. From then on it keeps rotating both hinges at rates
 * tied to horizontalRotationSpeed and, while firing, paints the texture near the satellite at
 * fixed intervals. SwitchAnimationState chooses which particle effect shows and whether firing is
 * on. GetPositionInSeconds predicts a future position by applying the same hinge rates to
 * temporary copies.
 */
using UnityEngine;

public class SattelitePath : MonoBehaviour {

	/// <summary>
	/// Both motion flags are private. As initialized, Update and InitializePosition run the
	/// polar-orbit branch and skip the sway branch.
	/// </summary>
	bool useswayMovement = false;
	bool usePolarOrbit = true;
	/// <summary>
	/// firing is set only by SwitchAnimationState and gates painting in Update.
	/// </summary>
	bool firing = false;
	bool startfinished = false;
	public float currentTime = 0;
	public float painttime = 0;
	public Transform MyABHinge;
	public Transform myHinge;
	public float timeTillArrival;
	public NationView targetNation;
	public AllianceView shootingAlliance;


	Vector3 startPositionHinge;
	Vector3 startPositionABHinge;
	public Vector3 targetNationEuler;
	public Vector3 myAllianceEuler;
	public GameObject theSatelite;
	public Transform theEarth;
	LookUpTextureColor colorcaster;
	WriteTextureColor colorwriter;

	public float swayRotationMaximum = 45;
	public float swayPolarAdjustment = 15;
	public float swayRotationDamper = 0.05f;
	public float cosAdjuster = 0.75f;
	public float horizontalRotationSpeed = 2f;
	public int inverter = 1;

	//Values for the Polar motion

	public int paintsize = 5;
	public float paintIntervall = 0.4f;


	public GameObject particleCharger;
	public GameObject particleFire;
	public GameObject particleReady;

	public Animator satAnimator;
	public GameObject thePod;
	public GameObject theDetach;


	/// <summary>
	/// This is the grow-in length in seconds: the satellite's z and scale reach their final values
	/// when currentTime reaches it.
	/// </summary>
	private float introanimatime = 2;

	void Start () {
		// targetNation and shootingAlliance must be assigned before Start, because
		// InitializePosition reads their transforms.
		InitializePosition(targetNation, shootingAlliance);
		theEarth = GameObject.FindGameObjectWithTag("fng").transform;
		colorcaster = FindObjectOfType<LookUpTextureColor>();
		// WriteTextureColor is taken from the object holding the first LookUpTextureColor found,
		// and PaintAtPosition depends on it.
		colorwriter = colorcaster.GetComponent<WriteTextureColor>();
	}
	
	// Update is called once per frame
	void Update () {
		if(useswayMovement){
			currentTime += Time.deltaTime;
			// With the defaults, the tilt is 45 * sin(t * 0.05) + 15, which swings between -30 and
			// 60 degrees.
			float tileRot = swayRotationMaximum * Mathf.Sin(currentTime * swayRotationDamper) + swayPolarAdjustment;
			// The heading grows at horizontalRotationSpeed degrees per second, plus a cosine
			// wobble scaled by cosAdjuster.
			float pingRot = horizontalRotationSpeed * (currentTime) + horizontalRotationSpeed * cosAdjuster *Mathf.Cos( ( currentTime * 2 + Mathf.PI/2) * swayRotationDamper) ;
			Vector3 newRotation = new Vector3 (tileRot, pingRot, 0);

			myHinge.localEulerAngles = newRotation + startPositionHinge;
		}

		if (usePolarOrbit) {
			currentTime += Time.deltaTime;
			painttime += Time.deltaTime;

			//Do the intro animation

			if (currentTime < introanimatime) {
				// The lerp factor is currentTime / introanimatime. At one second of two, z is 54.5
				// and every scale axis is 0.505.
				theSatelite.transform.localPosition =  new Vector3(theSatelite.transform.localPosition.x , theSatelite.transform.localPosition.y , Mathf.Lerp (47f, 62f, 1/introanimatime * currentTime));
				theSatelite.transform.localScale = new Vector3( Mathf.Lerp(0.01f,1, 1 / introanimatime * currentTime), Mathf.Lerp(0.01f,1, 1 / introanimatime * currentTime), Mathf.Lerp(0.01f,1, 1 / introanimatime * currentTime));
			}else if(! startfinished){
				// Runs once. The last intro frame can stop short, so this snaps to the exact final
				// pose, hides the pod, spawns a detach effect pushed along -0.01 times the pod
				// position and switches to the ready state.
				startfinished = true;
				theSatelite.transform.localPosition =  new Vector3(theSatelite.transform.localPosition.x , theSatelite.transform.localPosition.y , 62f);
				theSatelite.transform.localScale = new Vector3(1,1,1);
				thePod.SetActive(false);
				GameObject detachment = GameObject.Instantiate(theDetach, thePod.transform.position, thePod.transform.rotation);
				detachment.GetComponent<Rocket_fadeintoNothingness>().StartDetach(-thePod.transform.position * 0.01f, false);
				SwitchAnimationState(2);
			}

			//Paint every time intervall
			if (painttime > paintIntervall/horizontalRotationSpeed && firing) {
				PaintAtPosition();
				painttime = 0;
			}
			// Angles are rebuilt from the start angles and total elapsed time rather than added
			// each frame. At the defaults, myHinge turns 0.2 degrees per second about z and
			// MyABHinge 2 degrees per second about x, signed by inverter.
			myHinge.localEulerAngles = new Vector3(startPositionHinge.x, startPositionHinge.y, startPositionHinge.z + horizontalRotationSpeed * 0.1f* currentTime );
			MyABHinge.localEulerAngles = new Vector3(startPositionABHinge.x + horizontalRotationSpeed * currentTime * inverter, startPositionABHinge.y , startPositionABHinge.z);
		}

		// Keys A, S and D switch directly to the charging, ready and firing states.
		if(Input.GetKeyDown(KeyCode.A)){
			SwitchAnimationState(1);
		}
		if(Input.GetKeyDown(KeyCode.S)){
			SwitchAnimationState(2);
		}
		if(Input.GetKeyDown(KeyCode.D)){
			SwitchAnimationState(3);
		}


	}

	/// <summary>
	/// Builds a detached copy of the hinge chain advanced by inSeconds and returns the copied
	/// satellite's position; the dummy objects are destroyed afterwards.
	/// </summary>
	public Vector3 GetPositionInSeconds(float inSeconds){
		GameObject dummyhinge = new GameObject();
		dummyhinge.transform.position = myHinge.transform.position;
		dummyhinge.transform.localEulerAngles = myHinge.transform.localEulerAngles;
		dummyhinge.name = "DummyHinge";
		GameObject dummyABHinge = new GameObject();
		dummyABHinge.transform.position = MyABHinge.transform.position;
		dummyABHinge.transform.localEulerAngles = MyABHinge.transform.localEulerAngles;
		dummyABHinge.name = "DummyABHinge";
		GameObject dummySat = new GameObject();
		dummySat.transform.position = theSatelite.transform.position;
		dummySat.transform.localEulerAngles = theSatelite.transform.localEulerAngles;
		dummySat.name = "DummySat";

		dummyABHinge.transform.parent = dummyhinge.transform;
		dummySat.transform.parent = dummyABHinge.transform;
		// Set after parenting, so the copy keeps the satellite's offset inside the copied AB
		// hinge.
		dummySat.transform.localPosition = theSatelite.transform.localPosition;
		// Adding inSeconds to the current angles matches Update, because Update sets each angle as
		// its start value plus rate times elapsed time.
		dummyhinge.transform.localEulerAngles = new Vector3( myHinge.transform.localEulerAngles.x, myHinge.transform.localEulerAngles.y  , myHinge.transform.localEulerAngles.z + horizontalRotationSpeed * 0.1f * inSeconds);
		dummyABHinge.transform.localEulerAngles = new Vector3( MyABHinge.transform.localEulerAngles.x + horizontalRotationSpeed * inSeconds * inverter, MyABHinge.transform.localEulerAngles.y , MyABHinge.transform.localEulerAngles.z);

		// Read right after the angle changes, the world position already reflects the new parent
		// rotations.
		Vector3 ergPos = dummySat.transform.position;
		// Destroying the root dummy also removes both child dummies.
		Destroy(dummyhinge);
		return ergPos;
	}

	public float GetSecondsTillDestination(Vector3 destination){
		return 1f;
	}

	public void SwitchAnimationState(int state){
		// All three effects are switched off first so that at most one shows. State 0, or any
		// value not listed, leaves them all off and firing unchanged.
		particleCharger.SetActive(false);
		particleFire.SetActive(false);
		particleReady.SetActive(false);
		switch(state){
			case 0: break;
			case 1: particleCharger.SetActive(true); firing = false; satAnimator.SetBool("OpenSail",true); break;
			case 2: particleReady.SetActive(true); firing = false; satAnimator.SetBool("OpenSail",false);break;
			case 3: particleFire.SetActive(true); firing = true; satAnimator.SetBool("OpenSail",false); break;
		}
	}

	private void PaintAtPosition(){
		GameObject heping = new GameObject();
		heping.transform.position = theSatelite.transform.position;
		heping.transform.rotation = theSatelite.transform.rotation;
		heping.transform.LookAt(theEarth);
		// The helper faces the earth, so moving -1 along its own z steps one unit away from the
		// earth before painting there with size paintsize.
		heping.transform.Translate(new Vector3(0,0,-1));
		colorwriter.WriteAnVariableArea(heping.transform.position, paintsize);
		Destroy(heping);
	}

	private void InitializePosition(NationView theNation, AllianceView theAlliance){
		if (useswayMovement) {
			Transform allianceTransform = theAlliance.legacyAllianceEmblem.transform;
			Transform nationTransform = theNation.transform;
			GameObject allianceRotater = new GameObject();
			allianceRotater.transform.position = Vector3.zero;
			allianceRotater.transform.LookAt (allianceTransform.position, Vector3.up);
			allianceRotater.name = "EmblemRotater";
			GameObject nationRotater = new GameObject ();
			nationRotater.transform.position = Vector3.zero;
			nationRotater.transform.LookAt (nationTransform.position, Vector3.up);
			nationRotater.name = "NationRotater";

			targetNationEuler = nationRotater.transform.eulerAngles;
			myAllianceEuler = allianceRotater.transform.eulerAngles;

			Destroy (nationRotater);
			Destroy (allianceRotater);

			// Euler x comes back between 0 and 360, so values above 90 are shifted down, and 350
			// becomes -10.
			if (targetNationEuler.x > 90) {
				targetNationEuler = new Vector3 (targetNationEuler.x - 360f, targetNationEuler.y, targetNationEuler.z);
			}
			if (myAllianceEuler.x > 90) {
				myAllianceEuler = new Vector3 (myAllianceEuler.x - 360f, myAllianceEuler.y, myAllianceEuler.z);
			}
			startPositionHinge = targetNationEuler;
			// A nation at x = -30 gives a sway centre of 10 degrees.
			swayPolarAdjustment = -(targetNationEuler.x / 3);

		}
		if (usePolarOrbit) {
			Transform allianceTransform = theAlliance.legacyAllianceEmblem.transform;
			Transform nationTransform = theNation.transform;
			GameObject allianceRotater = new GameObject();
			allianceRotater.transform.position = Vector3.zero;
			allianceRotater.transform.LookAt (allianceTransform.position, Vector3.up);
			allianceRotater.name = "EmblemRotater";
			GameObject nationRotater = new GameObject ();
			nationRotater.transform.position = Vector3.zero;
			nationRotater.transform.LookAt (nationTransform.position, Vector3.up);
			nationRotater.name = "NationRotater";
			GameObject tester = new GameObject ();
			tester.transform.position = Vector3.zero;
			// The tester looks at the nation with its up axis toward the alliance emblem. Its
			// world rotation is copied to myHinge, whose local angles become the orbit start.
			tester.transform.LookAt (nationTransform.position, allianceTransform.position);
			tester.name = "Tester";
			myHinge.eulerAngles = tester.transform.eulerAngles;
			startPositionHinge = myHinge.localEulerAngles;
			// Swapping the two roles aims MyABHinge at the emblem with its up axis toward the
			// nation.
			tester.transform.LookAt (allianceTransform.position, nationTransform.position);
			MyABHinge.eulerAngles = tester.transform.eulerAngles;
			startPositionABHinge = MyABHinge.localEulerAngles;

			targetNationEuler = nationRotater.transform.eulerAngles;
			myAllianceEuler = allianceRotater.transform.eulerAngles;

			Destroy (nationRotater);
			Destroy (allianceRotater);
			Destroy (tester);

			// inverter sets MyABHinge's turning direction: -1 when the hinge's right axis points
			// closer to the emblem than its left axis does, otherwise 1.
			if (Vector3.Angle (myHinge.right, allianceTransform.position) < Vector3.Angle (-myHinge.right, allianceTransform.position)) {
				inverter = -1;
			} else {
				inverter = 1;
			}
		}
	}
}
