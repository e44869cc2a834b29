/*
 * HUD button whose availability is fixed: true after InitAndStart, false after Reset; clicks only
 * reach HUDButton's abort handling.
 */
using Controllers;
using Models;
using UnityEngine;

public class NAPController : HUDButton {
    private bool _isAvailable;

    public override void Awake() {
        base.Awake();
    }

    public void OnDestroy() {
    }

    public override void InitAndStart() {
        base.InitAndStart();
        
		// Set after the base call, whose Reset has just cleared it and locked the button.
		_isAvailable = true;
        UpdateButtonState();
    }

    public override void Reset() {
        _isAvailable = false;
        base.Reset();
    }

    protected override void OnClick() {
        base.OnClick();
    }

    protected override void UpdateButtonState() {
        if (_isAvailable) {
			statusText.text = Localization.LocalizationManager.getLocalizedString("NAP_availale", "---");
			statusText.CheckOverset();
			statusText.Commit();
            UnlockButton();
            EnableButton();
			Debug.Log("Update Button State");
        } else {
            LockButton();
            DisableButton();
			statusText.text = Localization.LocalizationManager.getLocalizedString("NAP_not_availale", "---");
			statusText.CheckOverset();
			statusText.Commit();
        }
    }
}
