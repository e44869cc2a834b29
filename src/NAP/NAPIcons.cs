/*
 * Draws a row of NAPDot objects, one per CPU enemy plus one, and colours them from the current
 * pacts whenever the pact manager raises its update event. Dots are created when a game starts and
 * destroyed when it stops, and the event subscription is added and removed at the same points.
 * After a load the subscription is renewed and the dots are repainted at once.
 */
using UnityEngine;
using System.Collections.Generic;

using Models;
using UnityEngine.UI;
using System.Linq;
using FirstStrike.Player;

namespace NAP {
    public class NAPIcons : GameStatusListenerMonoBehaviour {
        public GameObject dotPrefab;

        List<NAPDot> dots;
        float dotOffset = 0.05f;

        [Header("Mobile Layout")]
        public bool alignBottom; // so we can see icons yet we can place them above the "hide" button
        public Camera GUICam;

        public void Awake() {
            if(alignBottom && GUICam != null) {
                // Converts a screen point 50 pixels above the bottom edge to world space and takes
                // only its y, keeping the row's x and z.
                Vector3 worldPos = GUICam.ScreenToWorldPoint( new Vector3(1.0f, 50.0f, 1.0f) );
                transform.position = new Vector3(transform.position.x, worldPos.y, transform.position.z);
            }
        }

        public void Start() {
            SetupGameStatusListener();
        }

        public void OnDestroy() {
            TearDownGameStatusListener();
        }

        bool NAPUpdateRunning;
        bool NAPUpdatedQueued;
        /// <summary>
        /// Paints dots left to right, pact by pact in ascending ID order, using one dot per member.
        /// A call that arrives while painting only sets a flag, and one repaint follows when the
        /// current pass ends.
        /// </summary>
        void OnNAPUpdateEvent(bool notNeeded) {
            if(!NAPUpdateRunning) {
                NAPUpdateRunning = true;

                foreach(NAPDot d in dots) { d.ClearPact(); }

                Color col;
                int cpuIndex = 0;
                List<NAPact> sortedPacts = NAPManager2.Instance.ListPacts.OrderBy(p=>p.ID).ToList<NAPact>();
                foreach(NAPact p in sortedPacts) {
                    col = p.PactColor;
                    for(int i=0; i<p.CountMembers; i++) {
                        // Needs at least as many dots as there are pact members in total;
                        // ElementAt throws once cpuIndex passes the last dot.
                        dots.ElementAt(cpuIndex).SetPact(col, (i < p.CountMembers - 1)); // do not draw line behind last member
                        cpuIndex++;
                    }
                }

                NAPUpdateRunning = false;
                if(NAPUpdatedQueued) {
                    NAPUpdatedQueued = false;
                    OnNAPUpdateEvent(false);
                }
            } else {
                NAPUpdatedQueued = true;
            }
        }

        public override void HandleGameStateStarted() {
            int enemyCount = PlayerSelection.Instance.NumCPUEnemies + 1;
            dots = new List<NAPDot>();
            for(int i=0; i<enemyCount; i++) {
                NAPDot npDot = Instantiate(dotPrefab, Vector3.zero, Quaternion.identity).GetComponent<NAPDot>();
                npDot.transform.SetParent(transform);
                // Centres the row on the parent: with 4 dots at 0.05 spacing, x takes the values
                // -0.1, -0.05, 0 and 0.05.
                npDot.transform.localPosition = new Vector3( i * dotOffset - enemyCount / 2.0f * dotOffset, 0.0f, 0.0f );
                dots.Add(npDot);
            }

            if(!updateRegistered) {
                NAPManager2.Instance.NAPUpdatedEvent2 += OnNAPUpdateEvent;
                updateRegistered = true;
            }
        }
        bool updateRegistered;

        public override void HandleGameStateStopped() {
            if(updateRegistered) {
                NAPManager2.Instance.NAPUpdatedEvent2 -= OnNAPUpdateEvent;
                updateRegistered = false;
            }

            foreach(NAPDot d in dots) {
                Destroy(d.gameObject);
            }
            dots.Clear();
        }

        public override void HandleGameStateLoaded() {
            // Removing before adding leaves exactly one subscription, whether or not one already
            // existed.
            NAPManager2.Instance.NAPUpdatedEvent2 -= OnNAPUpdateEvent;
            NAPManager2.Instance.NAPUpdatedEvent2 += OnNAPUpdateEvent;
            updateRegistered = true;
            OnNAPUpdateEvent(false);
        }
    }
}
