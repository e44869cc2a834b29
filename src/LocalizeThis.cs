/*
 * Keeps the tk2dTextMesh on this object showing the localized string for myID. It updates in Start
 * and again on every LocalizationManager.OnUpdateLanguage event, subscribing in Awake and
 * unsubscribing in OnDestroy.
 */
using UnityEngine;
using Localization;

public class LocalizeThis : MonoBehaviour {

	public string myID = string.Empty;
	public string suffix = string.Empty;
	public string prefix = string.Empty;
	public string locSuffix = string.Empty;
	public string locPrefix = string.Empty;

	void Awake () {
		LocalizationManager.OnUpdateLanguage += UpdateString;
	}
	
	void OnDestroy () {
		LocalizationManager.OnUpdateLanguage -= UpdateString;
	}
	
	void Start ()
	{
		UpdateString ();
	}
	
	public void UpdateString ()
	{
		if (myID != string.Empty) {
			tk2dTextMesh textMeshOuter = gameObject.GetComponent<tk2dTextMesh>();
			string textToInsert = string.Empty;
			// If the lookup returns an empty string, nothing is written and the mesh keeps its
			// current text.
			textToInsert = LocalizationManager.getLocalizedString(myID, "---");
				if (textMeshOuter != null && textToInsert != string.Empty) {
					textMeshOuter.text = textToInsert;
					// CheckOverset runs on the bare localized text, before any affix is added.
					textMeshOuter.CheckOverset();
					
					// The order builds locPrefix + prefix + text + suffix + locSuffix: suffix goes
					// on first, then prefix, then the localized suffix, then the localized prefix.
					if(suffix != string.Empty) {
						textMeshOuter.text =  textMeshOuter.text + suffix;
					}
					if(prefix != string.Empty) {
						textMeshOuter.text = prefix + textMeshOuter.text;
					}
					if(locSuffix != string.Empty) {
						textMeshOuter.text =  textMeshOuter.text + LocalizationManager.getLocalizedString(locSuffix,"---");
					}
					
					if(locPrefix != string.Empty) {
						textMeshOuter.text = LocalizationManager.getLocalizedString(locPrefix,"---") + textMeshOuter.text;
					}
					
					
					textMeshOuter.Commit();
				}
		}
	}
}
