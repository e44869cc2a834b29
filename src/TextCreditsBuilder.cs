/*
 * BuildCredits is a coroutine that first clears earlier output through KillIt. It then turns each
 * non-empty entry of credits into a rotated child text object and starts the menu switcher's
 * DecodeText on it, pausing 0.1 s between lines. Empty entries only widen the angle gap and make
 * the next line use the white prefab. Disabling the object clears the texts again and turns the
 * rotater off.
 */
using UnityEngine;
using System.Collections;
using Vectrosity;

public class TextCreditsBuilder : MonoBehaviour
{
	public GameObject textMaster;
	public GameObject textMasterWhite;
	public string[] credits;
	public float startrotation;
	public float currentrotation;
	public float rotationstep;
	public float breakstep;

	private VectorLine myLine;
	bool breakstepactivated = true;
	private Menuswitcher menuswitcher;

	public CreditsRotate rotater;

	
	
	
	void Awake () 
	{
		currentrotation = startrotation;
	}
	
	void Start () 
	{
		menuswitcher = Shell.Instance.Menuswitcher;
	}
	
	void OnEnable () 
	{

	}
	
	void OnDisable() 
	{
		KillIt();
	}
	
	public IEnumerator BuildCredits()
	{
		KillIt();
		if( rotater != null)
		{
			rotater.enabled = true;
		}
		currentrotation = startrotation;
		// Example with startrotation 0, rotationstep 10, breakstep 30 and entries "A","B","","C":
		// A sits at 0 (white), B at 10, the empty entry moves 20 to 50, and C sits at 50 (white).
		for (int i = 0; i < credits.Length; i++) 
		{
			if(credits[i] != string.Empty)
			{
				GameObject text;
				// The flag starts true and KillIt sets it true again, so the very first line is
				// also white.
				if(breakstepactivated)
				{
					text = Instantiate(textMasterWhite, transform.position, transform.rotation);
				}
				else
				{
					text = Instantiate(textMaster, transform.position, transform.rotation);
				}
				text.transform.localEulerAngles = new Vector3(0, 0, text.transform.localEulerAngles.z+currentrotation);
				text.transform.parent = transform;

				currentrotation += rotationstep;
				
				tk2dTextMesh tm = text.transform.Find("TM_Text1").GetComponent<tk2dTextMesh>();
				string textToShow;
				if(Localization.LocalizationManager.UseRussianFont)
					textToShow = credits[i].ToUpper();
				else	
					textToShow = credits[i].ToLower();

				
				
				StartCoroutine(menuswitcher.DecodeText ( textToShow, tm, 0.05f));
				breakstepactivated = false;
				
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				currentrotation += breakstep;
				breakstepactivated = true;
			}
		}
	}
	
	public void KillIt()
	{
		breakstepactivated = true;
		if( rotater != null)
		{
			rotater.enabled = false;
		}
		// Destroy is deferred to the end of the frame, so childCount stays the same while the loop
		// indexes the children.
		for (int i = 0; i < transform.childCount; i++) 
		{
			Destroy( transform.GetChild(i).gameObject);
		}
		
	}
}
