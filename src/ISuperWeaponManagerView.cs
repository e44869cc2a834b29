/// <summary>
/// Contract for the super-weapon HUD, addressed by slot number. It covers locking, enabling,
/// disabling and unlocking buttons, progress bars and delays, status labels, and access to its
/// model.
/// </summary>
public interface ISuperWeaponManagerView {
    SuperWeaponManagerModel GetModel ();

    void StartProgressDelayForSlot (int slot, float startWith = 0.0f);

    void StartCoroutineKiller ();

    void LockHudButton (int slot);

    void DisableHudButton (int slot);

    void UnlockHudButton (int slot);

    void ShowHudProgressbar (int slot, float totalTime, float startWith = 0f);

    void SetHudButtonStatusLabel (int slot, string labelText);

    bool IsHudButtonEnabledForSlot (int slot);

    void EnableHudButtonForSlot (int slot);

    void PreventControllerFromOverrideForSlot (int slot);
}
