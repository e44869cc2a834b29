using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using InControl;
using Localization;

using Models;

/// <summary>
/// Settings-menu list of remappable keyboard shortcuts for InputManager's InputSet, persisted in
/// PlayerPrefs under "mappedControls".
/// </summary>
public class ControlsMapping : GameStatusListenerMonoBehaviour
{
	private GameObject prefabButton;

	//Mapping of keys UI
	public tk2dTextMesh mapInfo;
	public InputManager IM;
	public int StartKeysToDisplay;
	public int MaxKeysToDisplay = 8;
	/// <summary>
	/// Static and sized once from the action count, so every ControlsMapping instance shares one
	/// array indexed by action index; each instance fills only its own range.
	/// </summary>
	private static GameObject[] allKeys;
	private GameObject resetButton;
	//index of binding being processed
	public static int rebindingIndex;

	//Language variables
	public string[] LocalizationStrings;

	public bool SpawnResetButton;

	//Height difference between elements that make up the key mapping entry
	private float heightDif = -0.15f; 

	//Buttons added so far to the mapping text mesh list, so they can be updated when required
	private List<GameObject> myButtons;
	
	void Awake()
	{
		myButtons = new List<GameObject>();
		// Child order on this object is fixed: child 1 is the row template and child 2 the reset
		// template; both are destroyed once the rows are built.
		prefabButton = transform.GetChild(1).gameObject;
		resetButton = transform.GetChild(2).gameObject;
	}

	/// <summary>
	/// Updates all text meshes from current list, in case of language change
	/// </summary>
	private void UpdateTextMeshes()
	{
		for(int i = 0; i < myButtons.Count; i++)
		{
			tk2dTextMesh[] all = myButtons[i].transform.GetComponentsInChildren<tk2dTextMesh>( );
			FontSwitcher.Instance.SetFontOnTextMeshes(all, -1);
		}
	}

	/// <summary>
	/// Updates current text mesh list with the right text
	/// </summary>
	public void UpdateBindingDisplays( )
	{
		for(int i = 0; i < myButtons.Count; i++)
		{
			// A row's action index is its slot in allKeys, since skipped actions get no row.
			int index = Array.IndexOf(allKeys, myButtons[i]);
			PlayerAction action = IM.KeyboardController.Actions[index];
			string actionName = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString(LocalizationStrings[index], "---").ToUpper() : LocalizationManager.getLocalizedString(LocalizationStrings[index], "---").ToLower();
			myButtons[i].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).text = actionName;
			myButtons[i].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).Commit( );
			myButtons[i].transform.GetChild(1).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[index];
			
			myButtons[i].transform.GetChild(2).GetComponent<tk2dTextMesh>( ).text = actionName;
			myButtons[i].transform.GetChild(2).GetComponent<tk2dTextMesh>( ).Commit( );
			myButtons[i].transform.GetChild(2).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[index];
			
			// Throws if a rebind left the action with no bindings, since First() needs at least
			// one element.
			string bindingName = LocalizationManager.UseRussianFont ? action.Bindings.First( ).Name.ToUpper( ) : action.Bindings.First( ).Name.ToLower( );
			myButtons[i].transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>( ).text = bindingName;
			myButtons[i].transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>( ).Commit( );
		}
	}
	
    public void ResetBindingDisplays( )
	{
		for(int i = 0; i < myButtons.Count; i++)
		{
			int index = Array.IndexOf(allKeys, myButtons[i]);
			PlayerAction action = IM.KeyboardController.Actions[index];
			string actionName = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString(LocalizationStrings[index], "---").ToUpper() : LocalizationManager.getLocalizedString(LocalizationStrings[index], "---").ToLower();
			myButtons[i].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).text = actionName;
			myButtons[i].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).Commit( );
			myButtons[i].transform.GetChild(1).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[index];
			
			myButtons[i].transform.GetChild(2).GetComponent<tk2dTextMesh>( ).text = actionName;
			myButtons[i].transform.GetChild(2).GetComponent<tk2dTextMesh>( ).Commit( );
			myButtons[i].transform.GetChild(2).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[index];
			// Child 2 is the highlight copy of the label shown while listening; the reset view
			// hides it.
			myButtons[i].transform.GetChild(2).gameObject.SetActive(false);
		}
	}

	void Start()
	{
		SetupGameStatusListener( );
		// Only the first instance allocates, so later instances index the same shared array.
		if (allKeys == null)
		{
			allKeys = new GameObject[IM.KeyboardController.Actions.Count];
		}
		PopulateActionSetKeyboard( );
		//attach event triggers on button up...
		IM.KeyboardController.ListenOptions.OnBindingAdded += onRebind;
		IM.KeyboardController.ListenOptions.OnBindingRejected += onBindReject;
	
		LocalizationManager.OnUpdateLanguage += UpdateTextMeshes;
	}
	
	void OnDestroy( )
	{
		TearDownGameStatusListener();
		LocalizationManager.OnUpdateLanguage -= UpdateTextMeshes;
		IM.KeyboardController.ListenOptions.OnBindingAdded -= onRebind;
		IM.KeyboardController.ListenOptions.OnBindingRejected -= onBindReject;
	}	
	
	public void PopulateActionSetKeyboard( )
	{
		GameObject newButton = null;
		GameObject newButton3 = null;
		Vector3 offsetVector = new Vector3(0, heightDif, 0);
		
		// adjust if there are more inputs than the max to show, show all
		if(MaxKeysToDisplay > IM.KeyboardController.Actions.Count)
		{
			MaxKeysToDisplay = IM.KeyboardController.Actions.Count;
		}
		
		int j = 0;
		
		// Covers actions StartKeysToDisplay up to MaxKeysToDisplay - 1; with Start 0 and Max 8
		// that is actions 0 to 7.
		for(int i = StartKeysToDisplay; i < MaxKeysToDisplay; i++)
		{
			j = i;
			
			PlayerAction action = IM.KeyboardController.Actions[i];
			
			if (i >= MaxKeysToDisplay)
			{
				break;
			}
			
			// Camera "Location" actions get no row, but the slot still takes a position, leaving a
			// gap in the layout and an empty allKeys entry.
			if(action.Name.Contains("Location"))
			{
				continue;
			}

			// Rows step down by heightDif per index; action 3 with Start 0 sits at 3 * -0.15 =
			// -0.45 below the template.
			newButton = Instantiate(prefabButton, prefabButton.transform.position + (i - StartKeysToDisplay) * offsetVector, Quaternion.identity);
			newButton.name = "KeyRebind_" + action.Name.ToLower();
			// The trailing digits of this name are the action index that RequestRebind parses back
			// out, so the suffix must stay a plain number.
			newButton.transform.GetChild(0).gameObject.name = "KeyRebind" + i;
			newButton.transform.SetParent(this.transform);
			
			newButton.transform.GetChild(0).gameObject.GetComponent<tk2dUIItem>( ).OnClickUIItem += RequestRebind;
			string actionName = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString(LocalizationStrings[i], "---").ToUpper() : LocalizationManager.getLocalizedString(LocalizationStrings[i], "---").ToLower();
			newButton.transform.GetChild(1).GetComponent<tk2dTextMesh>( ).text = actionName;
			newButton.transform.GetChild(1).GetComponent<tk2dTextMesh>( ).Commit( );
			newButton.transform.GetChild(1).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[i];
			
			newButton.transform.GetChild(2).GetComponent<tk2dTextMesh>( ).text = actionName;
			newButton.transform.GetChild(2).GetComponent<tk2dTextMesh>( ).Commit( );
			newButton.transform.GetChild(2).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[i];

			string bindingName = LocalizationManager.UseRussianFont ? action.Bindings[0].Name.ToUpper() : action.Bindings[0].Name.ToLower();
			newButton.transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>( ).text = bindingName;			
			
			allKeys[i] = newButton;
			myButtons.Add(newButton);
		}

		if(SpawnResetButton)
		{
			// The reset button goes one step below the last index visited; if the loop never runs,
			// j is 0 and it sits one step below the template.
			newButton3 = Instantiate(resetButton, resetButton.transform.position + (j - StartKeysToDisplay + 1) * offsetVector, Quaternion.identity);
			newButton3.gameObject.name = "Reset";
			newButton3.transform.SetParent(this.transform);
			newButton3.transform.GetChild(0).gameObject.GetComponent<tk2dUIItem>( ).OnClickUIItem += ResetBinding;
		}
		
		//destroy prefabs
		Destroy(prefabButton);
		Destroy(resetButton);
	}
	
	/// <summary>
	/// Starts the Rebind command for specific action
	/// </summary>
	/// <param name='index'>
	/// Index pressed.
	/// </param>
	private void Rebind(int index)
	{
		// Old bindings are cleared before listening, so until a new key arrives the action has no
		// binding; a cancelled rebind loads them back from boundControls.
		boundControls = IM.KeyboardController.Save();
		IM.KeyboardController.Actions[index].ClearBindings();
		IM.KeyboardController.Actions[index].ListenForBinding();
		// Color takes components in the 0 to 1 range, so 241 and 199 are clamped to full
		// intensity.
		allKeys[index].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).color = new Color(241f, 199f, 65f, 1f);
		
		string oldMessage = allKeys[index].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).text;
		string newMessage = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString("02_TM_PressAnyKey", "---").ToUpper() : LocalizationManager.getLocalizedString("02_TM_PressAnyKey", "---").ToLower();
		
		allKeys[index].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).text = newMessage;
		allKeys[index].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).Commit( );
		allKeys[index].transform.GetChild(2).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Bind failed because the key pressed is already in use
	/// </summary>
	/// <param name='action'>
	/// Action.
	/// </param>
	/// <param name='binding'>
	/// Binding.
	/// </param>
	/// <param name='rejectType'>
	/// Reject type.
	/// </param>
	private void onBindReject(PlayerAction action, BindingSource binding, BindingSourceRejectionType rejectType)
	{
		//reject if key is already in use
		string message = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString("02_TM_KeyAlreadyUsed", "---").ToUpper() : LocalizationManager.getLocalizedString("02_TM_KeyAlreadyUsed", "---").ToLower();
		// Characters appear about 0.02 seconds apart, scaled by Time.timeScale.
		StartCoroutine(ShowInfo(message, mapInfo, 0.02f));
		Debug.Log("Binding rejected. Should not happen.");
	}
	
	/// <summary>
	/// Stops the rebind for all actions
	/// </summary>
	public void StopRebinding()
	{
        // Walks indices 0 to allKeys.Length - 1, which is the full action count, not only this
        // instance's rows.
        for (int i = 0; i < allKeys.Length; i++)
        {			
			//stop listening for all options
			IM.KeyboardController.Actions[i].StopListeningForBinding();
        }
		if (mapping) IM.KeyboardController.Load(boundControls);
		mapping = false;
		ResetBindingDisplays();
	}
	
	/// <summary>
	/// Stops the rebind for specific action
	/// </summary>
	public void StopRebinding( int index)
	{
		IM.KeyboardController.Actions[index].StopListeningForBinding();
		allKeys[index].transform.GetChild(2).gameObject.SetActive(false);
		allKeys[index].transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>( ).text = LocalizationManager.UseRussianFont ? IM.KeyboardController.Actions[index].Bindings.First( ).Name.ToUpper() : IM.KeyboardController.Actions[index].Bindings.First( ).Name.ToLower();
		allKeys[index].transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>( ).Commit( );
		
		string action = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString(LocalizationStrings[index], "---").ToUpper() : LocalizationManager.getLocalizedString(LocalizationStrings[index], "---").ToLower(); 
		allKeys[index].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).text = action;
		allKeys[index].transform.GetChild(1).GetComponent<tk2dTextMesh>( ).Commit( );
		allKeys[index].transform.GetChild(1).GetComponent<LocalizeThis>( ).myID = LocalizationStrings[index];
				
        mapping = false;
	}
	
	/// <summary>
	/// Stops the rebind for specified action
	/// </summary>
	/// <param name='action'>
	/// Action.
	/// </param>
	public void StopRebinding(PlayerAction action)
	{
		// IndexOf gives -1 for an action not in the set, which would make the indexed call throw.
		int index = IM.KeyboardController.Actions.IndexOf(action);
		StopRebinding(index);
	}
	
	/// <summary>
	/// After rebind, the bindings are saved.
	/// </summary>
	/// <param name='action'>
	/// Action.
	/// </param>
	/// <param name='binding'>
	/// Binding.
	/// </param>
	private void onRebind(PlayerAction action, BindingSource binding)
	{
		//we want to commit and close out the mapping session
		StopRebinding(action);
		string prefsData = IM.KeyboardController.Save();       
        PlayerPrefs.SetString("mappedControls", prefsData);
	}
	
	/// <summary>
	/// Handles all the ui event triggered by the mapping buttons
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void RequestRebind(tk2dUIItem item)
	{
		// The static flag allows one rebind at a time across all instances; it is cleared only by
		// StopRebinding.
		if (mapping == false)
		{
			mapping = true;
		}
		else
		{
			Debug.Log("Key being mapped. No mapping allowed");
			return;
		}
		
		// For "KeyRebind12" the count is 2, so the name splits into "KeyRebind" and "12".
		int inDigits = countNumbersInArg(item);

		//get the name
		string name = item.name.Substring(0, item.name.Length - inDigits);
		string rindex = item.name.Substring(item.name.Length - inDigits, inDigits);
		// numeric string to int / long
		int index;
		if (Int32.TryParse(rindex, out index))		
		{	
			// A NullReferenceException here is swallowed, which leaves mapping true and blocks
			// further rebinds.
			try
			{
				rebindingIndex = index;
				Rebind(index);
			}
			catch (NullReferenceException)
			{
				
			}
		}
	}
	
	/// <summary>
	/// Handles the reset button event trigger
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void ResetBinding(tk2dUIItem item)
	{
		// Reset is refused while a key is being captured.
		if (mapping)
		{
			return;
		}
		
		IM.KeyboardController.Reset();
		
		// Every open mapping list is refreshed, since they all read from the same InputSet.
		ControlsMapping[] cm = GameObject.FindObjectsOfType<ControlsMapping>();
		foreach(ControlsMapping mapped in cm)
		{
			mapped.UpdateBindingDisplays();
		}
		//this simply clears the preferences..
		PlayerPrefs.DeleteKey("mappedControls");
		string message = LocalizationManager.UseRussianFont ? LocalizationManager.getLocalizedString("02_TM_ShortcutsReset", "---").ToUpper() : LocalizationManager.getLocalizedString("02_TM_ShortcutsReset", "---").ToLower();
		StartCoroutine(ShowInfo(message, mapInfo, 0.02f));
	}
	
	/// <summary>
	/// Counts the numbers in arg.
	/// </summary>
	/// <returns>
	/// The numbers in arg.
	/// </returns>
	/// <param name='uiItem'>
	/// Ui item.
	/// </param>
	private int countNumbersInArg(tk2dUIItem uiItem)
	{
		//remove the args and get index
		string subArg = uiItem.name;
		int length = 0;//count the digits..
		int test = 0;
		// Scans from the last character backwards and stops at the first non-digit; i starts at 1,
		// so the first character is never checked.
		for(int i = 1; i < uiItem.name.Length; i++)
		{
			subArg = uiItem.name.Substring(uiItem.name.Length - i, 1);

			if(Int32.TryParse(subArg, out test))
			{ 
				if(Mathf.Abs(test) >= 0)
				{
					length++;
				}
			}
			else
			{
				break;
			}
		}

		// A name with no trailing digits still reports 1, so the last character is taken and then
		// fails TryParse in RequestRebind.
		if(length == 0)
		{
			length = 1;
		}

		return length;
	}
		
	public IEnumerator ShowInfo(string message, tk2dTextMesh mesh, float timestep)
	{
        int shownchars = 0;
        string textmessage = message;
        // Runs Length + 1 times; every pass but the last appends a "#" cursor to the part shown so
        // far.
        while (shownchars <= textmessage.Length)
        {
            string text = string.Empty;

            if (shownchars < textmessage.Length)
            {
                text = textmessage.Substring(0, shownchars) + "#";
            }
            else
            {
                text = textmessage.Substring(0, shownchars);
            }

			mesh.text = LocalizationManager.UseRussianFont ? text.ToUpper() : text.ToLower();
	        mesh.Commit();
			// When Time.timeScale is 0 the wait is zero, so the text appears a step per frame
			// while paused.
			yield return new WaitForSeconds( timestep * Time.timeScale );
            shownchars++;
        }

		// The message stays for 2 seconds of scaled time, then is cleared.
		yield return new WaitForSeconds(2.0f);
		
		mesh.text = string.Empty;
		mesh.Commit();

		// Force checking for overset
		mesh.CheckOverset();
	}	
	
	/// <summary>
	/// Static, so it is shared by every ControlsMapping instance.
	/// </summary>
	public static bool mapping = false;

	/// <summary>
	/// The bindings saved just before a rebind cleared its action, for a cancel to restore.
	/// </summary>
	public static string boundControls;
}
