/*
 * HUD button for the first strike, available while the player alliance holds at least
 * AISettings.MIN_ROCKETS_NEEDED_FOR_FIRSTSTRIKE rockets and kept current through the
 * weapons-changed event. A click while available selects the strike on the player and disables the
 * button; a further click while still selected falls to HUDButton and aborts. Loading writes into
 * the scene object Do_NewFirstStrike_, and AfterLoad restarts the button and any running cooldown.
 */
using UnityEngine;
using Models;
using AI;
using System;
using System.Runtime.Serialization;

    public class FirstStrikeController : HUDButton, ISaveLoad {

        public static FirstStrikeController Instance;
        private bool IsAvailable = false;
        private float progress = 0;
		public tk2dSprite[] minirockets;
        
        public override void Awake() {
            if (Instance == null) {
                Instance = this;
            }
            
            base.Awake();
			// Nine children Minirockets/Rocket1 to Rocket9 and at least nine array slots are
			// required; each gets the missile-holder sprite and starts hidden.
			for(int rocketnr=0; rocketnr<9; rocketnr++) {
				minirockets[rocketnr] = gameObject.transform.FindChild("Minirockets/Rocket"+(rocketnr+1)).gameObject.GetComponent<tk2dSprite>();
				minirockets[rocketnr].spriteId = minirockets[rocketnr].GetSpriteIdByName("2a_missile-holder");
				minirockets[rocketnr].GetComponent<Renderer>().enabled = false;
			}
        }

        public void OnDestroy() {
            try {
                // Any exception while reaching the alliance is swallowed so teardown goes on.
                Player.GetPlayerAlliance().DME.NumOfWeaponsChangedEvent -= HandleNumOfWeaponsChangedEvent;
            } catch(Exception){}
        }

        public override void InitAndStart() {
            // The base call runs Reset, which clears IsAvailable and locks the button, before the
            // real value is set below.
            base.InitAndStart();
            IsAvailable = (Player.GetPlayerAlliance().DME.NumRocketsTotal >= AISettings.MIN_ROCKETS_NEEDED_FOR_FIRSTSTRIKE);
            UpdateButtonState();
            Player.GetPlayerAlliance().DME.NumOfWeaponsChangedEvent += HandleNumOfWeaponsChangedEvent;
        }

        public override void Reset() {
            IsAvailable = false;
            base.Reset();
        }

        public void Click() {
            OnClick();
        }

        protected override void OnClick() {
            if (isButtonEnabled) {
                if(IsAvailable) {
                    selected = true;
                    Player.SelectFirstStrike();
                    DisableButton();                    
                }
            } else {
                // Disabled: HUDButton aborts if still selected, so a second click cancels a
                // pending strike.
                base.OnClick();
            }
        }

        private void HandleNumOfWeaponsChangedEvent(object sender, NumOfWeaponsChangedArgs e) {
            IsAvailable = (e.NumWeapons >= AISettings.MIN_ROCKETS_NEEDED_FOR_FIRSTSTRIKE);
            UpdateButtonState();
        }

        protected void UpdateButtonState(object sender, ProgressbarMenu.ProgressbarMenuFinishedArgs args) {
            UpdateButtonState();
        }

        protected override void UpdateButtonState() {
            if (IsAvailable) {
                UnlockButton();
                Debug.Log("Update Button State");
                EnableButton();
                statusText.text = Localization.LocalizationManager.getLocalizedString("14_ready", "---");
				statusText.CheckOverset();
				statusText.Commit();
            } else {
                LockButton();
                DisableButton();
                statusText.text = Localization.LocalizationManager.getLocalizedString("14_FS_lowArsenal", "---");
				statusText.CheckOverset();
				statusText.Commit();
            }
        }

        public void Save(SerializationInfo info) {
            info.AddValue("IsAvailable", IsAvailable);
            progressBar.Save(info);
        }

        public object Load(SerializationInfo info) {
            FirstStrikeController _fsb = (FirstStrikeController)GameObject.Find("Do_NewFirstStrike_").GetComponent(typeof(FirstStrikeController));
            // Applied to the scene button rather than this instance; the return value is always
            // null.
            _fsb.IsAvailable = info.GetBoolean("IsAvailable");
			_fsb.UpdateButtonState();
            _fsb.progress = (float)info.GetDouble("progress");

            return null;
        }

        public override void AfterLoad() {
            // This recomputes IsAvailable from the current rocket total, replacing the loaded
            // value.
            InitAndStart();

            if (progress > 0) {
                // Resumes from the saved progress with the full first-strike cooldown length.
                ShowProgressBar(AISettings.HUD_FIRSTSTRIKE_COOLDOWN, progress);
            }            
        }
    }
