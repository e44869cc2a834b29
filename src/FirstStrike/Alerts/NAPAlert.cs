/*
 * Shows pact notifications one at a time on the UI camera. Create instantiates an alert from the
 * NAPAlert resource, fills in its icon and two localized lines, queues it and calls Process.
 * Process shows the next queued alert when none is active, and otherwise starts fading the active
 * one out early. The fade-out callback clears activeAlert, calls Process again while alerts remain
 * and destroys the finished alert, so queued alerts follow one another in order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Localization;

namespace FirstStrike.Alerts {
    public class NAPAlert : MonoBehaviour {
        public enum NAPAlertType { NONE, InGameBetrayal, InGameLeave, Success, Failure, Leave}

        #region Queue Operation
        public static NAPAlert activeAlert;
        /// <summary>
        /// Created lazily by Create, so Process and Hide only run after it exists.
        /// </summary>
        public static Queue<NAPAlert> alertQueue = null;

        public static void Create(NAPAlertType alertType, Models.AllianceModel alliance = null) {
            if(alertQueue == null) {
                alertQueue = new Queue<NAPAlert>();
            }

            GameObject goNAPAlert = (GameObject)Instantiate(Resources.Load("NAPAlert"));
            goNAPAlert.transform.parent = Shell.Instance.UiCam.transform;
            goNAPAlert.transform.localPosition = new Vector3(0.11f, 0, 5.0f);
            NAPAlert nap = goNAPAlert.GetComponent<NAPAlert>();
            nap.Init(alertType, alliance);
            alertQueue.Enqueue(nap);

            Process();
        }

        /// <summary>
        /// With an alert active, this cuts that alert short instead of dequeuing, and the new alert
        /// appears once the fade-out ends. Both callers enqueue or check Count before this point,
        /// so Dequeue is not reached on an empty queue.
        /// </summary>
        static void Process() {
                if(activeAlert != null) {
                    activeAlert.Hide();
                } else {
                    activeAlert = alertQueue.Dequeue();
                    activeAlert.Show();
                }
        }
        #endregion
        public tk2dSprite icon;
        public tk2dTextMesh tm_line1;
        public tk2dTextMesh tm_line2;
        public tk2dSprite bg;
        public tk2dSprite gutter;

        string _iconID_;
        string _line1_;
        string _line2_;

        float fadeInTime = 0.6f;
        float stayTime = 1.5f;
        float fadeOutTime = 0.4f;

        public bool IsFading { get; private set; }

        /// <summary>
        /// Each type selects an icon and two localized format strings, with "---" as the lookup
        /// fallback. The alliance's localized name is passed as the format argument, or an empty
        /// string without an alliance. For NONE no case matches and the fields keep their previous
        /// values.
        /// </summary>
        public void Init(NAPAlertType alertType, Models.AllianceModel alliance) {
            switch(alertType) {
                case NAPAlertType.InGameBetrayal:
                    _iconID_ = "FSHD_Evil";
                    _line1_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_BetrayedLine1","---"), alliance != null ? alliance.LocName : String.Empty);
                    _line2_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_BetrayedLine2","---"), alliance != null ? alliance.LocName : String.Empty);
                    break;
                case NAPAlertType.InGameLeave:
                    _iconID_ = "FSHD_LeavePact";
                    _line1_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_UserBetrayalLine1","---"), alliance != null ? alliance.LocName : String.Empty);
                    _line2_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_UserBetrayalLine2","---"), alliance != null ? alliance.LocName : String.Empty);
                    break;
                case NAPAlertType.Success:
                    _iconID_ = "FSHD_Pact";
                    _line1_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_Request_SuccessLine1","---"), alliance != null ? alliance.LocName : String.Empty);
                    _line2_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_Request_SuccessLine2","---"), alliance != null ? alliance.LocName : String.Empty);
                    break;
                case NAPAlertType.Failure:
                    _iconID_ = "FSHD_LeavePact";
                    _line1_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_Request_FailureLine1","---"), alliance != null ? alliance.LocName : String.Empty);
                    _line2_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_Request_FailureLine2","---"), alliance != null ? alliance.LocName : String.Empty);
                    break;
                case NAPAlertType.Leave:
                    _iconID_ = "FSHD_LeavePact";
                    _line1_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_Request_CancelLine1","---"), alliance != null ? alliance.LocName : String.Empty);
                    _line2_ = String.Format(LocalizationManager.getLocalizedString("NAP_Alert_Request_CancelLine2","---"), alliance != null ? alliance.LocName : String.Empty);
                    break;
            }
            icon.SetSprite(_iconID_);
            tm_line1.text = _line1_;
            tm_line1.Commit();
            tm_line2.text = _line2_;
            tm_line2.Commit();
        }

        void Show() {
            StartCoroutine(ShowSub());
        }

        /// <summary>
        /// Waits through fade-in and hold together because the fade runs in its own coroutine
        /// alongside; with the defaults that is 0.6 + 1.5 = 2.1 seconds before fading out.
        /// </summary>
        IEnumerator ShowSub() {
            StartCoroutine(FadeSub(0.0f, 1.0f, fadeInTime));
            yield return new WaitForSeconds(fadeInTime + stayTime);

            Hide();
        }

        /// <summary>
        /// The GameObject is destroyed at the end of the callback, after the next alert has already
        /// been started.
        /// </summary>
        void Hide() {
            StartCoroutine(FadeSub(1.0f, 0.0f, fadeOutTime, () => { 
                // finished killing off old alert, reset queue flags and process!
                activeAlert = null;

                if(alertQueue.Count > 0)
                    Process();

                GameObject.Destroy(gameObject);
            }));
        }

        /// <summary>
        /// Uses unscaled time, so fades run at normal speed even when Time.timeScale is changed or
        /// 0. The alpha is set explicitly at both ends, so the final value is exact, and an aniTime
        /// of 0 skips the loop and jumps straight to endAlpha.
        /// </summary>
        IEnumerator FadeSub(float startAlpha, float endAlpha, float aniTime, System.Action callback = null) {
            SetAlpha(startAlpha);

            float startTime = Time.unscaledTime;
            float endTime = startTime + aniTime;
            while(Time.unscaledTime < endTime) {
                float t = (Time.unscaledTime - startTime) / (endTime - startTime);
                SetAlpha(Mathf.Lerp(startAlpha, endAlpha, t));
                yield return null;
            }
            SetAlpha(endAlpha);

            if(callback != null) { callback(); }
        }

		/// <summary>
		/// Writes white with the given alpha, so all five parts fade together and any tint on them
		/// is replaced. The text meshes need Commit for the change to show.
		/// </summary>
		void SetAlpha(float alpha) {
			Color c = new Color(1.0f, 1.0f, 1.0f, alpha);
			icon.color = c;
			tm_line1.color = c;
			tm_line1.Commit();
			tm_line2.color = c;
			tm_line2.Commit();
			bg.color = c;
			gutter.color = c;
		}
    }
}
