/*
 * Runs a two-slot superweapon picker. OnClick adds or removes a weapon in the shared
 * PlayerSelection.Instance.ChosenWeapons array, redraws only the slot it touched, then rechecks
 * the OK button. SetGraphics switches one slot between a dimmed white idle look and a full orange
 * active look. Awake and game-state resets draw both slots as empty without touching the stored
 * selection. The game-status listener is set up in Start and torn down in OnDestroy.
 */
using UnityEngine;
using System;
using Models;

public class SuperWeaponScreen : GameStatusListenerMonoBehaviour
{
	

	public tk2dSprite okButton;


	public tk2dTextMesh[] weaponName;
	public tk2dTextMesh[] weaponDescription;
	public tk2dSprite[] weaponSprite;
	public GameObject[] highlighters;

	public tk2dSprite[] treesprites;
	public tk2dSlicedSprite[] lines;

	public Color whiteColor;
	public Color orangeColor;

	public event Action OnUpdate;

	private SuperWeaponTypes[] currentWeapons;

	private void Awake()
	{
		Reset();
	}

	private void Start(){
		SetupGameStatusListener();
	}

	private void OnDestroy()
	{
		TearDownGameStatusListener();
	}

	public override void HandleGameStateReset()
	{
		Reset();
	}

	private void Reset()
	{
		SetGraphics (SuperWeaponTypes.NONE, 0);
		SetGraphics (SuperWeaponTypes.NONE, 1);
		SetOkButton ();
	}

	/// <summary>
	/// Slot 0 is filled first unless slot 1 already holds this weapon. Otherwise slot 1 is filled
	/// when slot 0 holds a different weapon. Otherwise clicking a chosen weapon clears its slot.
	/// With [A, B], clicking C matches no branch, so weaponNumber stays 0 and slot 0 is just
	/// redrawn unchanged. With [NONE, A], clicking A clears slot 1.
	/// </summary>
	public void OnClick(SuperWeaponTypes weaponType){

		currentWeapons = FirstStrike.Player.PlayerSelection.Instance.ChosenWeapons;
		int weaponNumber = 0;

		if(currentWeapons[0] == SuperWeaponTypes.NONE && currentWeapons[1] != weaponType) {
			currentWeapons[0] = weaponType;
			FirstStrike.Player.PlayerSelection.Instance.ChosenWeapons = currentWeapons;
			weaponNumber = 0;
		} else if(currentWeapons[0] != SuperWeaponTypes.NONE && currentWeapons[0] != weaponType && currentWeapons[1] == SuperWeaponTypes.NONE ){
			currentWeapons[1] = weaponType;
			FirstStrike.Player.PlayerSelection.Instance.ChosenWeapons = currentWeapons;
			weaponNumber = 1;
		} else {
			if(currentWeapons[0] == weaponType) {
				currentWeapons[0] = SuperWeaponTypes.NONE;
				FirstStrike.Player.PlayerSelection.Instance.ChosenWeapons = currentWeapons;
				weaponNumber = 0;
			} else if(currentWeapons[1] == weaponType) {
				currentWeapons[1] = SuperWeaponTypes.NONE;
				FirstStrike.Player.PlayerSelection.Instance.ChosenWeapons = currentWeapons;
				weaponNumber = 1;
			}

			
		} 

		// Subscribers see the selection after it has been written back, but before the slot is
		// redrawn.
		if (OnUpdate != null)
			OnUpdate ();

		SetGraphics(currentWeapons[weaponNumber], weaponNumber);

		SetOkButton ();

	}

	private void SetGraphics(SuperWeaponTypes weaponType, int weaponNumber){
		if (weaponType == SuperWeaponTypes.NONE) {
			weaponName[weaponNumber].text = Localization.LocalizationManager.getLocalizedString ("06_TM_SelectSuperweapon", "---");
			weaponName [weaponNumber].CheckOverset ();
			weaponDescription[weaponNumber].text = " ";
			weaponSprite[weaponNumber].color = new Color (1f, 1f, 1f, 0.25f);
			weaponSprite [weaponNumber].SetSprite ("Superweapon_Idle");
			highlighters [weaponNumber].SetActive (false);
			// A hidden highlighter is moved back to this screen's position.
			highlighters [weaponNumber].transform.position = transform.position;

			treesprites [weaponNumber*3].color = whiteColor;
			treesprites [weaponNumber*3+1].color = whiteColor;
			treesprites [weaponNumber*3+2].color = whiteColor;

			lines [weaponNumber*4].SetSprite ("3a_1pxlinewhite");
			lines [weaponNumber*4 + 1].SetSprite ("3a_1pxlinewhite");
			lines [weaponNumber*4 + 2].SetSprite ("3a_1pxlinewhite");
			lines [weaponNumber*4 + 3].SetSprite ("3a_1pxlinewhite");

		} else {
			// Localization keys are built from the lowercased enum name plus a suffix, while the
			// sprite name keeps the enum name's original case.
			weaponName [weaponNumber].text = Localization.LocalizationManager.getLocalizedString (weaponType.ToString ().ToLower () + "_short", "---");
			weaponName [weaponNumber].CheckOverset ();
			weaponDescription [weaponNumber].text = Localization.LocalizationManager.getLocalizedString (weaponType.ToString ().ToLower () + "_description", "---");
			weaponDescription[weaponNumber].CheckOverset();
			weaponSprite [weaponNumber].color = new Color (1f, 1f, 1f, 1f);
			weaponSprite [weaponNumber].SetSprite (weaponType.ToString () + "_CanUse");
			highlighters [weaponNumber].SetActive (true);

			treesprites [weaponNumber*3].color = orangeColor;
			treesprites [weaponNumber*3+1].color = orangeColor;
			treesprites [weaponNumber*3+2].color = orangeColor;

			lines [weaponNumber*4].SetSprite ("3a_1pxline-orange");
			lines [weaponNumber*4 + 1].SetSprite ("3a_1pxline-orange");
			lines [weaponNumber*4 + 2].SetSprite ("3a_1pxline-orange");
			lines [weaponNumber*4 + 3].SetSprite ("3a_1pxline-orange");

		}
	}

	private void SetOkButton(){

		int count = 0;

		foreach (SuperWeaponTypes weaponType in FirstStrike.Player.PlayerSelection.Instance.ChosenWeapons) {
			if (weaponType != SuperWeaponTypes.NONE)
				count++;
		}

		// The button is fully opaque and clickable only when both slots hold a weapon. Its
		// collider sits on the parent transform.
		if (count >= 2) {
			okButton.color = new Color (1f, 1f, 1f, 1f);
			okButton.transform.parent.GetComponent<Collider> ().enabled = true;
		} else {
			okButton.color = new Color (1f, 1f, 1f, 0.25f);
			okButton.transform.parent.GetComponent<Collider> ().enabled = false;
		}
	}
		


}
