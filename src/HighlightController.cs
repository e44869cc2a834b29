/*
 * HUD button that triggers highlighting: it unlocks when the human alliance's RECON branch reaches
 * level 2 or the tech tree reports HUDHighlightAvailable. A click on the enabled button raises the
 * static HighlightEvent and starts the highlighting cooldown, after which HUDButton asks this
 * class to refresh. Loading writes saved availability and progress into the scene object
 * Do_NewHighlight_ before AfterLoad restores the button.
 */
using UnityEngine;
using Models;
using AI;
using System.Runtime.Serialization;
using System;

public class HighlightController : HUDButton, ISaveLoad {

    public static HighlightController Instance;

    private bool IsAvailable = false;
    public float cooldownProgress;
    private Controllers.HumanPlayerController playerController;
    
    public static event EventHandler HighlightEvent;
    public GameObject HighlighterParent;
    public Material BurnMaterial;
    
    public override void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        base.Awake();
        
        // Requires a scene object named Player1Control with a HumanPlayerController.
        playerController = GameObject.Find("Player1Control").GetComponent<Controllers.HumanPlayerController>();
    }

    public void OnDestroy() {
        try {
            playerController.GetHumanPlayer().Alliance.GetTechTree().TechTreeUpdateEvent -= HandleTechTreeUpdateEvent;
        } catch (Exception) { }
    }

    public override void InitAndStart() {
        // The base call runs Reset, clearing IsAvailable, before the tech level sets it.
        base.InitAndStart();
        playerController.GetHumanPlayer().Alliance.GetTechTree().TechTreeUpdateEvent += HandleTechTreeUpdateEvent;
        IsAvailable = (playerController.GetHumanPlayer().Alliance.GetTechTree().GetLevel(TechTree.Branches.RECON) >= 2);
        UpdateButtonState();
    }

    public override void Reset() {
        IsAvailable = false;
        base.Reset();
    }

    public void Click() {
        OnClick();
    }

    protected override void OnClick() {
        if (!isButtonEnabled) {            
            return;
        }
        
        // The button is enabled here, so HUDButton's abort check cannot fire and this call changes
        // nothing.
        base.OnClick();
        DoHighlighting();        
    }

    protected void DoHighlighting(float startWith = 0f) {
        // A click passes 0, so cooldownProgress holds the cooldown's start point, not a live
        // value.
        cooldownProgress = startWith;
        if(HighlightEvent != null)
            HighlightEvent(this, new EventArgs());
        statusText.text = Localization.LocalizationManager.getLocalizedString("14_cooldown", "---");
		statusText.CheckOverset();
		statusText.Commit();
        ShowProgressBar(AISettings.HUD_HIGHLIGHTING_COOLDOWN, startWith);
    }

    private void HandleTechTreeUpdateEvent(object sender, TechTreeUpdateArgs e) {
        if (e.Type.Equals(TechTreeUpdateArgs.UpdateTypes.HUDHighlightAvailable)) {
            IsAvailable = true;
        }

        // A visible progress bar front means a cooldown is running; refreshing then would
        // re-enable the button mid-cooldown.
        if(!progressBar.front.GetComponent<Renderer>().enabled) { 
            UpdateButtonState();    
        }
    }

    protected override void UpdateButtonState() {
        if (IsAvailable) {
			statusText.text = Localization.LocalizationManager.getLocalizedString("14_ready", "---");
			statusText.CheckOverset();
			statusText.Commit();
            UnlockButton();
            EnableButton();
        } else {
            LockButton();
            DisableButton();
			statusText.text = Localization.LocalizationManager.getLocalizedString("14_locked", "---");
			statusText.CheckOverset();
			statusText.Commit();
        }
    }

    public void Save(SerializationInfo info) {
        info.AddValue("Highlighter.IsAvailable", IsAvailable);
        progressBar.Save(info);
    }

    public object Load(SerializationInfo info) {
        GameObject gameobj = GameObject.Find("Do_NewHighlight_");
        HighlightController _hlb = (HighlightController)gameobj.GetComponent(typeof(HighlightController));
        // InitAndStart resets the scene button and subscribes it; the saved flag is applied after
        // it so the recomputed one does not stay.
        _hlb.InitAndStart();
        _hlb.IsAvailable = info.GetBoolean("Highlighter.IsAvailable");
        _hlb.cooldownProgress = (float)info.GetDouble("progress");

        return null;
    }

    public override void AfterLoad() {
        // Refreshes from the flag set by Load; the resumed bar below does not set the cooldown
        // text or raise HighlightEvent.
        UpdateButtonState();

        if (cooldownProgress > 0) {
            // A resumed cooldown uses the 60 second duration of a fresh one.
            ShowProgressBar(AISettings.HUD_HIGHLIGHTING_COOLDOWN, cooldownProgress);
        }
    }
}
