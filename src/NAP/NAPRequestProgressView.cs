/*
 * Fills a progress bar over AI.AISettings.AI_NAP_REQUEST_TIME seconds for one NAPRequest2 and
 * reports the outcome through two events: full when the timer runs out, cancelled when a human
 * clicks the cancel button. StartRequest records the bar's full width and launches the coroutine,
 * and stopping hides the object and restores that width. AbortRequest, also reached when the game
 * state stops, ends the bar without raising either event. Load overwrites the timer after
 * StartRequest has run, so a restored request continues from its saved time.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;
using Models;

namespace NAP {
    public class NAPRequestProgressView : GameStatusListenerMonoBehaviour, ISaveLoad {
        public tk2dSlicedSprite progressBar;
        public tk2dUIItem btnCancel;

        public NAPRequest2 NAPRequest;

        private float pBarFull;
        private float napTimer;
        private bool isAI;

        public event Action<NAPRequestProgressView> ProgressBarFullEvent;
        public event Action<NAPRequestProgressView> ProgressBarCancelledEvent;

        public void OnDestroy () {
            TearDownGameStatusListener ();
        }

        public void StartRequest ( NAPRequest2 napRequest ) {
            isAI = napRequest.isAI;
            NAPRequest = napRequest;
            SetupGameStatusListener ();
            // Read from the current width, which is why stopping restores the full width before
            // the shared human view is reused.
            pBarFull = progressBar.dimensions.x;
            UpdateProgressBar ( 0f );
            gameObject.SetActive ( true );
            StartNAPRequestTimer ();
        }

        public void AbortRequest () {
            StopNAPRequestTimer ();
        }

        private void StartNAPRequestTimer () {
            if ( !isAI ) {
                btnCancel.OnClick += HandleOnCancel;
            }
            napTimer = 0f;
            StartCoroutine ( PBarSubroutine () );
        }

        // this is active for user request or when AI active playing !
        private void StopNAPRequestTimer () {
            if ( !isAI ) {
                btnCancel.OnClick -= HandleOnCancel;
            }
            StopAllCoroutines ();
            gameObject.SetActive ( false );
            progressBar.dimensions = new Vector2 ( pBarFull,progressBar.dimensions.y );
        }

        private IEnumerator PBarSubroutine () {
            while ( napTimer < AI.AISettings.AI_NAP_REQUEST_TIME ) {
                napTimer += Time.deltaTime;
                // With a request time of 10 seconds and napTimer at 2.5, the bar is drawn at a
                // quarter of pBarFull; Min caps the last frame's overshoot at full width.
                UpdateProgressBar ( napTimer/AI.AISettings.AI_NAP_REQUEST_TIME );
                yield return new WaitForEndOfFrame();
            }
            // The event fires before the stop. An AI request's handler destroys this object, but
            // Destroy only takes effect after the current frame, so the stop still runs.
            if ( ProgressBarFullEvent != null ) {
                ProgressBarFullEvent ( this );
            }
            StopNAPRequestTimer ();
        }

        private void HandleOnCancel () {
            if ( ProgressBarCancelledEvent != null ) {
                ProgressBarCancelledEvent ( this );
            }
            StopNAPRequestTimer ();
        }

        private void UpdateProgressBar ( float p ) {
            progressBar.dimensions = new Vector2 ( pBarFull * Mathf.Min(p,1),progressBar.dimensions.y );
        }

        #region ISaveLoad implementation
        public object Load (SerializationInfo info) {
            isAI = (bool) info.GetValue("view.isAI" , typeof(bool) );
            pBarFull = (float) info.GetValue("view.pBarFull" , typeof(float) );
            napTimer = (float) info.GetValue("view.napTimer" , typeof(float) );
            return this;
        }

        public void Save (SerializationInfo info) {
            info.AddValue("view.isAI", isAI);
            info.AddValue("view.pBarFull", pBarFull);
            info.AddValue("view.napTimer", napTimer);
        }
        #endregion

        public override void HandleGameStateStopped () {
            AbortRequest ();
        }
    }

}
