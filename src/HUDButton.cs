using UnityEngine;
using System;

/// <summary>
/// Base for HUD buttons built from child objects Button, Lock and Status plus a ProgressbarMenu;
/// subclasses decide their state in UpdateButtonState. Enabled, locked and selected are separate
/// flags: disabling dims the sprite but keeps selection, which lets a click on a disabled, selected
/// button abort the action. A finished cooldown clears inProgress and asks the subclass to refresh.
/// </summary>
public abstract class HUDButton : MonoBehaviour, IHUDButton {
    protected tk2dSprite button;
    protected tk2dSprite lockIcon;
    protected tk2dTextMesh statusText;
    protected ProgressbarMenu progressBar;

    protected bool buttonEnabled = false;
    protected bool locked = false;
    protected bool selected = false;
    protected bool inProgress = false;

    [HideInInspector]
    public int originalSpriteID;

    private PlayerView player;
    
    protected abstract void UpdateButtonState();
	
	
	public bool InProgress { get { return inProgress; } }
    public PlayerView Player { get { return player; } }

    public bool isButtonEnabled {
        get { return buttonEnabled; }
    }

    public bool isButtonLocked {
        get { return locked; }
    }

    public bool isButtonSelected {
        get { return selected; }
    }

    public virtual void Awake() {
        button = transform.FindChild("Button").GetComponent<tk2dSprite>();
        lockIcon = transform.FindChild("Lock").GetComponent<tk2dSprite>();        
        statusText = transform.FindChild("Status").GetComponent<tk2dTextMesh>();
        progressBar = GetComponentInChildren<ProgressbarMenu>();
        // The three named children, a progress bar and a PlayerView in the scene must exist when
        // Awake runs.
        player = UnityEngine.Object.FindObjectOfType<PlayerView>();
        progressBar.ProgressbarMenuFinishedEvent += OnProgressFinished;
    }

    void OnDestroy() {
        progressBar.ProgressbarMenuFinishedEvent -= OnProgressFinished;
    }

    private void OnProgressFinished(object sender, ProgressbarMenu.ProgressbarMenuFinishedArgs args) {
        inProgress = false;
        UpdateButtonState();
    }

    public virtual void InitAndStart() {
        // Reset first removes the click handler, so calling InitAndStart again still leaves one
        // subscription.
        Reset();
        this.gameObject.GetComponent<tk2dUIItem>().OnClick += OnClick;
    }

    public virtual void Reset() {
        progressBar.Reset();
        UpdateButtonState();        
        // After Reset the button ignores clicks until InitAndStart subscribes again.
        this.gameObject.GetComponent<tk2dUIItem>().OnClick -= OnClick;
    }

    protected virtual void OnClick() {
        // Only a selected, disabled button reacts here; enabled clicks are left to subclasses.
        if(selected && !buttonEnabled) {
            AbortAction();
            return;
        }
    }
    
    public virtual void AbortAction() {
        selected = false;
        Player.AbortCommand();
		Player.selectedTargetCount = 0;
        EnableButton();
    }

    public void ShowProgressBar(float time, float startWith = 0f) {
        inProgress = true;
        DisableButton();
        progressBar.DoCountown(time, startWith);
    }

    public virtual void EnableButton() {
        button.color = new Color(1, 1, 1, 1);
        buttonEnabled = true;
        // Enabling always clears selection; disabling does not.
        selected = false;
    }

    public virtual void DisableButton() {
        button.color = new Color(1, 1, 1, 0.25f);
        buttonEnabled = false;
    }

    public virtual void DisableButtonCapitalDown() {
    }

    public void LockButton() {
        lockIcon.GetComponent<Renderer>().enabled = true;
        locked = true;
    }

    public void UnlockButton() {
        lockIcon.GetComponent<Renderer>().enabled = false;
        locked = false;
    }

    public virtual void AfterLoad()
    {

    }
}
