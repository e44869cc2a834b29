/*
 * Contract for a HUD button that can be enabled, disabled, locked and unlocked, and that can show
 * a timed progress bar.
 */
using UnityEngine;

public interface IHUDButton {
    void ShowProgressBar (float time, float startWith = 0.0f);

    void EnableButton ();

    bool isButtonEnabled { get; }

    void DisableButton ();

    void DisableButtonCapitalDown ();

    void LockButton ();

    void UnlockButton ();
}
