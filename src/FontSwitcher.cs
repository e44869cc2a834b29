/*
 * Retunes every tk2d text mesh, inactive ones included via Resources.FindObjectsOfTypeAll, to the
 * font and letter case of the current language, on Start and whenever the localization manager
 * reports a language update.
 */
using UnityEngine;

public class FontSwitcher : MonoBehaviour {
    private static FontSwitcher _instance = null;

    public tk2dFontData standardWhite;
    public tk2dFontData standardBlue;
    public tk2dFontData ruWhite;
    public tk2dFontData ruBlue;

    public tk2dFontData cnTraditionalWhite;
    public tk2dFontData cnTraditionalBlue;

    public tk2dFontData cnSimplifiedWhite;
    public tk2dFontData cnSimplifiedBlue;

    void Awake() {
        // The last instance to wake replaces any earlier one.
        _instance = this;
        Localization.LocalizationManager.OnUpdateLanguage += UpdateFonts;
    }

    void OnDestroy() {
        Localization.LocalizationManager.OnUpdateLanguage -= UpdateFonts;
    }

    public static FontSwitcher Instance {
        get {
            return _instance;
        }
    }

    void Start() {
        UpdateFonts();
    }

    public void UpdateFonts() {
        tk2dTextMesh[] objs = Resources.FindObjectsOfTypeAll(typeof(tk2dTextMesh)) as tk2dTextMesh[];
        
        SetFontOnTextMeshes(objs);
    }
    
    public void SetFontOnTextMeshes(tk2dTextMesh[] txtMeshes, int overrideWordWrap = -1) {
        // decide what font to use
        tk2dFontData whitefont, bluefont;
        float wordWrapFactor = 1;

        if (Localization.LocalizationManager.UseRussianFont) {
            whitefont = ruWhite;
            bluefont = ruBlue;
        } else if(Localization.LocalizationManager.CharMode >= Localization.LocalizationManager.CharModes.ChineseSimplified) {
            if(Localization.LocalizationManager.CharMode == Localization.LocalizationManager.CharModes.ChineseTraditional) {
				whitefont = cnTraditionalWhite;
				bluefont = cnTraditionalBlue;
			} else {
				whitefont = cnSimplifiedWhite;
				bluefont = cnSimplifiedBlue;
			}
        } else {
            whitefont = standardWhite;
            bluefont = standardBlue;
        }

        // loop over all found tk2dText meshes, set the font and make all characters upper case in case we use Russian, lower case otherwise.
        foreach (tk2dTextMesh txtMesh in txtMeshes) {
            // The slot is read from the current font's name, so every font asset here must keep
            // white or blue in its name to be found on the next switch; meshes matching neither
            // keep their font.
            if (txtMesh.font.ToString().ToLower().Contains("white")) {
                txtMesh.font = whitefont;
            } else if (txtMesh.font.ToString().ToLower().Contains("blue")) {
                txtMesh.font = bluefont;
            }

            if (txtMesh.formatting) {
				if(overrideWordWrap == -1) {
                	// wordWrapFactor is 1, so this leaves the width as is; -1 means no override.
                	txtMesh.wordWrapWidth = Mathf.RoundToInt(txtMesh.wordWrapWidth * wordWrapFactor);
				} else{
					txtMesh.wordWrapWidth = overrideWordWrap;
				}
            }

            if (Localization.LocalizationManager.UseRussianFont) {
                txtMesh.text = txtMesh.text.ToUpper();
            } else {
                txtMesh.text = txtMesh.text.ToLower();
            }

			// Commit rebuilds the mesh with the new font and text.
			txtMesh.Commit();
        }
    }
}
