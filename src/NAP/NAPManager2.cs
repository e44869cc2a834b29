/*
 * Runs non-aggression negotiations between alliances and keeps the resulting pacts. TryNAPRequest
 * validates a pair, then builds a NAPRequest2, which blocks both alliances and drives a
 * NAPRequestProgressView. The view's full or cancelled event comes back through the request to the
 * manager. On success the manager adds the pair to a pact; in either case it releases the blocks
 * and removes the request from runningRequests. Attacks, user cancellation and destroyed alliances
 * dissolve pacts or abort pending requests, and NAPUpdatedEvent2 tells listeners after each change
 * whether a human took part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Models;
using FirstStrike.Alerts;
using Localization;

namespace NAP {
    /// <summary>
    /// One pending negotiation between a requester and a requestee, passing its progress view's
    /// events on to the manager's callbacks.
    /// </summary>
    public class NAPRequest2 : ISaveLoad {
        public bool isAI;
        private NAPRequestProgressView pv;

        public NAPRequest2 ( AllianceModel requester, AllianceModel requestee ) {
            Requester = requester;
            Requestee = requestee;
            // The requester's AI flag decides which view the request drives and whether that view
            // is destroyed afterwards.
            isAI = requester.IsAI;
            // Both alliances stay blocked until the manager's handlers release them, so
            // CheckRequestValidity rejects any overlapping request with in_negotiation.
            requester.SetNAPBlock ();
            requestee.SetNAPBlock ();
        }

        public AllianceModel Requester { get; private set; }
        public AllianceModel Requestee { get; private set; }

        public event Action<NAPRequest2> OnRequestProgressSuccess;
        public event Action<NAPRequest2,string> OnRequestProgressCancelled;

        public void StartRequest () {
            if ( isAI ) {
                // An AI request gets its own spawned view, which CleanUp destroys again; a human
                // request reuses the single view owned by NAPView2, which is only unhooked.
                pv = NAPSpawnHelper.Instance.Spawn ().GetComponent<NAPRequestProgressView>();
            } else {
                pv = NAPView2.Instance.progressView;
            }
            pv.ProgressBarFullEvent += HandleProgressBarFullEvent;
            pv.ProgressBarCancelledEvent += HandleProgressBarCancelledEvent;
            pv.StartRequest ( this );
        }

        private void HandleProgressBarFullEvent ( NAPRequestProgressView pv ) {
            CleanUp (pv);
            if ( OnRequestProgressSuccess != null ) {
                OnRequestProgressSuccess ( this );
            }
        }

        private void HandleProgressBarCancelledEvent ( NAPRequestProgressView pv ) {
            CleanUp (pv);
            if ( OnRequestProgressCancelled != null ) {
                OnRequestProgressCancelled ( this, "user_cancelled" );
            }
        }

        // Stops the bar without raising either event and unhooks the view.
        public void AbortRequest () {
            pv.AbortRequest ();
            CleanUp (pv);
        }

        /// <summary>
        /// Unsubscribing here keeps a reused human view from calling back into a finished request.
        /// </summary>
        private void CleanUp ( NAPRequestProgressView pv ) {
            pv.ProgressBarFullEvent -= HandleProgressBarFullEvent;
            pv.ProgressBarCancelledEvent -= HandleProgressBarCancelledEvent;
            if ( isAI ) {
                UnityEngine.Object.Destroy ( pv.gameObject );
            }
        }



        #region ISaveLoad implementation

        public object Load (SerializationInfo info) {
            isAI = (bool) info.GetValue ( "isAI",typeof(bool) );
            Requester = SaveLoadUtil.GetAllianceByName ( info,"Requester" );
            Requestee = SaveLoadUtil.GetAllianceByName ( info,"Requestee" );
            // StartRequest first rebuilds and restarts the view with a zero timer, and pv.Load
            // then overwrites its saved width and elapsed time, so the order of these two calls
            // matters.
            StartRequest ();

            pv.Load ( info );
            return this;
        }

        public void Save (SerializationInfo info) {
            info.AddValue ( "isAI", isAI );
            SaveLoadUtil.WriteAllianceName ( Requester,info,"Requester" );
            SaveLoadUtil.WriteAllianceName ( Requestee,info,"Requestee" );
            pv.Save ( info );
        }
        #endregion
    }

    public class NAPManager2 : ISaveLoad {
        /// <summary>
        /// Created by the static initializer; Load also replaces it, making a deserialized manager
        /// the instance every caller reaches.
        /// </summary>
        private static NAPManager2 _instance = new NAPManager2 ();
        /// <summary>
        /// Each pact is a group of alliances, and GetPactByAlliance returns the first pact
        /// containing a given alliance.
        /// </summary>
        private List<NAPact> _pacts;
        private List<NAPRequest2> runningRequests;

        public event Action<bool> NAPUpdatedEvent2;

        private NAPManager2 () {
            _instance = this;
            _pacts = new List<NAPact>();
            runningRequests = new List<NAPRequest2>();
        }

        public static NAPManager2 Instance {
            get { return _instance; }
        }

        public bool TryNAPRequest ( AllianceModel requester, AllianceModel requestee ) {
			// A rejected pair goes to NAPRequestNotPossible with the validity message, and no
			// request is created.
			RequestValidity requestValidity = CheckRequestValidity(requester, requestee);
			
			if (requestValidity.isValid == false) {
			    NAPRequestNotPossible(requester, requestValidity.msg);
			    return false;
			}
			
			NAPRequest2 napRequest = new NAPRequest2(requester, requestee);
			napRequest.OnRequestProgressSuccess += OnRequestProgressSuccess;
			napRequest.OnRequestProgressCancelled += OnRequestProgressCancelled;
			napRequest.StartRequest();
			// Kept so GetNAPRequestByAlliance can find the request when one side is attacked or
			// destroyed.
			runningRequests.Add(napRequest);
			return true;
		}

        public void ReportAttackDuringNAPRequest ( AllianceModel alliance ) {
            // Takes the first running request that involves the alliance; the failure alert names
            // the requestee whenever a human is on either side.
            NAPRequest2 runningNAP = GetNAPRequestByAlliance ( alliance );
            if ( runningNAP.Requester.IsHuman || runningNAP.Requestee.IsHuman ) {
                NAPAlert.Create ( NAPAlert.NAPAlertType.Failure,runningNAP.Requestee );
            }
            // The progress view is stopped and unhooked first; the manager handler then releases
            // the blocks and drops the request.
            runningNAP.AbortRequest ();
            OnRequestProgressCancelled ( runningNAP, "attack_during_request" );
        }

        public void ReportAttackInsideNAP ( AllianceModel attackee, Weapon weapon ) {
            // NEW APPROACH:
            // if one alliance attacks ingame in NAP, the NAP is released completely !
            AllianceModel attacker = weapon.alliance;
            if ( attackee.IsHuman ) {
                NAPAlert.Create ( NAPAlert.NAPAlertType.InGameBetrayal, attacker );
            }
            ReleaseNAP ( attackee );
        }

        private NAPRequest2 GetNAPRequestByAlliance ( AllianceModel alliance ) {
			foreach ( NAPRequest2 napRequest in runningRequests ) {
                if ( napRequest.Requester == alliance || napRequest.Requestee == alliance ) {
					return napRequest;
				}
			}
            return null;
		}

        private NAPact GetPactByAlliance ( AllianceModel alliance ) {
			foreach ( NAPact nap in _pacts ) {
                if ( nap.Contains(alliance) ) {
					return nap;
				}
			}
            return null;
		}

        // user can cancel a NAP from outside to anytime
        public void ReportUserCancelledNAP ( AllianceModel alliance ) {
            ReportUserCancelledNAP ( GetPactByAlliance ( alliance ) );
        }

        /// <summary>
        /// True when a2 belongs to the first pact that contains a1; false when a1 is in no pact.
        /// </summary>
        public bool AreInNAP ( AllianceModel a1, AllianceModel a2 ) {
            NAPact p1 = GetPactByAlliance ( a1 );
            if ( p1 == null ) {
                return false;
            }
            return p1.Contains ( a2 );
        }

        public void ReportUserCancelledNAP ( NAPact pact ) {
            // The leave alert is raised only if the player's own alliance belongs to the pact
            // being dissolved.
            if ( pact.Contains(Shell.Instance.Game.GetPlayerAlliance ()) ) {
                NAPAlert.Create ( NAPAlert.NAPAlertType.Leave, null );
            }
            ReleaseNAP ( pact );
        }

        private void OnRequestProgressSuccess ( NAPRequest2 napRequest ) {
            napRequest.OnRequestProgressSuccess -= OnRequestProgressSuccess;
            napRequest.OnRequestProgressCancelled -= OnRequestProgressCancelled;
            // If the requester already belongs to a pact, the requestee joins it; otherwise a new
            // two-member pact is created. For example, a pact of A and B that accepts A's request
            // to C becomes A, B and C.
            NAPact existingNap = _pacts.FirstOrDefault ( p => p.Contains(napRequest.Requester) );
            if ( existingNap == null ) {
                existingNap = new NAPact ( new List<AllianceModel> { napRequest.Requester, napRequest.Requestee } );
                _pacts.Add ( existingNap );
            } else {
                existingNap.Add ( napRequest.Requestee );
            }
            if ( napRequest.Requester.IsHuman ) {
                NAPAlert.Create ( NAPAlert.NAPAlertType.Success, napRequest.Requestee );
            }
            if ( NAPUpdatedEvent2 != null ) {
                // The flag is true when a human alliance is on either side of the request.
                NAPUpdatedEvent2 ( napRequest.Requestee.IsHuman || napRequest.Requester.IsHuman );
            }
            napRequest.Requestee.ReleaseNAPBlock ();
            napRequest.Requester.ReleaseNAPBlock ();
            runningRequests.Remove(napRequest);
            napRequest = null;
        }

        /// <summary>
        /// Reached through a user cancellation and also called directly for attacks and destroyed
        /// alliances. It only releases the blocks and forgets the request, leaving pacts unchanged.
        /// </summary>
        private void OnRequestProgressCancelled ( NAPRequest2 napRequest, string cancellingCause ) {
            napRequest.OnRequestProgressSuccess -= OnRequestProgressSuccess;
            napRequest.OnRequestProgressCancelled -= OnRequestProgressCancelled;
            if ( NAPUpdatedEvent2 != null ) {
                NAPUpdatedEvent2 ( napRequest.Requestee.IsHuman || napRequest.Requester.IsHuman );
            }
            napRequest.Requestee.ReleaseNAPBlock ();
            napRequest.Requester.ReleaseNAPBlock ();
            runningRequests.Remove(napRequest);
            napRequest = null;
        }

        private void NAPRequestNotPossible ( AllianceModel requester, string cancellingCause ) {
        }

        ////// RELEASE NAP ///////////////////////////
        /// user or AI wants to dissolve

        public void ReleaseNAP ( NAPact pact ) {
            _pacts.Remove ( pact );
            pact.Release ();
            pact = null;
            if ( NAPUpdatedEvent2 != null ) {
                NAPUpdatedEvent2 ( false ); // the release is not directly triggered by player
            }
        }

        public void ReleaseNAP ( AllianceModel alliance ) {
            ReleaseNAP ( GetPactByAlliance(alliance) );
        }

        public void ReportAllianceDestroyed ( AllianceModel alliance ) {
            // A blocked alliance is mid-negotiation, so its pending request is stopped and cleaned
            // up before any pact is touched.
            if ( alliance.IsNAPBlocked ) {
                NAPRequest2 req = GetNAPRequestByAlliance ( alliance );
                req.Requester.ReleaseNAPBlock ();
                req.Requestee.ReleaseNAPBlock ();
                req.AbortRequest ();
                OnRequestProgressCancelled ( req, "internal: alliance destroyed" );
            }
            // Passing the same alliance twice makes AreInNAP true exactly when the alliance
            // belongs to some pact.
            if ( AreInNAP ( alliance,alliance ) ) {
                ReleaseNAP ( alliance );
            }

            // A single remaining pact that contains every alliance in the game's list leaves
            // nobody outside it, so it is dissolved. With alliances A, B and C and one pact of all
            // three, that pact is released.
            if ( _pacts.Count == 1 ) {
                bool hasExcluded = false;
                foreach ( AllianceModel alli in Shell.Instance.Game.GetAlliancesList() ) {
                    if ( !_pacts[0].Contains(alli) ) {
                        hasExcluded = true;
                        break;
                    }
                }
                if ( !hasExcluded ) {
                    ReleaseNAP ( _pacts[0] );
                }
            }
        }

        #region ISaveLoad implementation

        public void Reset ()
        {
            _pacts.Clear ();
            if ( NAPUpdatedEvent2 != null ) {
                NAPUpdatedEvent2 ( false ); // the release is not directly triggered by player
            }
        }

        public void Save (SerializationInfo info) {
            info.AddValue ( "_pacts",_pacts );
            info.AddValue ( "runningRequests",runningRequests );
        }

        public object Load (SerializationInfo info) {
            // Restores both lists and takes over the singleton; request handlers are reattached
            // later in afterLoad.
            _pacts = (List<NAPact>) info.GetValue ( "_pacts",typeof(List<NAPact>) );
            runningRequests = (List<NAPRequest2>) info.GetValue ( "runningRequests",typeof(List<NAPRequest2>) );
            _instance = this;
            return this;
        }

        /// <summary>
        /// Meant to run after loading. It redraws each pact's globe line, subscribes the manager to
        /// every non-null restored request, fires NAPUpdatedEvent2 with false and returns true if
        /// any restored request belongs to a human.
        /// </summary>
        public bool afterLoad ( NAPRequest2[] openRequests ) {
            foreach ( NAPact napSet in _pacts ) {
                NAPView2.Instance.DrawLineOnGlobeAfterLoad ( napSet );
            }

            bool hasRequestWithPlayer = false;
            foreach ( NAPRequest2 napR in openRequests ) {
                if ( napR != null ) {
                    napR.OnRequestProgressSuccess += OnRequestProgressSuccess;
                    napR.OnRequestProgressCancelled += OnRequestProgressCancelled;
                    if ( !napR.isAI ) {
                        hasRequestWithPlayer = true;
                    }
                }
            }
            if ( NAPUpdatedEvent2 != null ) {
                NAPUpdatedEvent2 ( false );
            }
            return hasRequestWithPlayer;
        }
        #endregion

		private RequestValidity CheckRequestValidity(AllianceModel requester, AllianceModel requestee) {
			RequestValidity requestValidity = new RequestValidity();
			
			// one is in request process
			if (requester.IsNAPBlocked || requestee.IsNAPBlocked) {
				requestValidity.isValid = false;
				requestValidity.msg = "in_negotiation";
				return requestValidity;
			}
			
			// requester has already more than 2 napact peers
			NAPact napPact = _pacts.FirstOrDefault(p => p.Contains(requester));
			// The checks run in order and the first failure chooses the message. With
			// AI_NAP_MAX_PEERS at 3, a requester whose pact already has 3 members is refused even
			// if the requestee is free.
			if (napPact != null && napPact.CountMembers >= AI.AISettings.AI_NAP_MAX_PEERS) {
				requestValidity.isValid = false;
				requestValidity.msg = "max_peers_exceeded";
				return requestValidity;
			}
			
			// one has already a napact
			napPact = _pacts.FirstOrDefault(p => p.Contains(requestee));
			// The requestee must be in no pact at all, so a pact grows only through the
			// requester's side.
			if (napPact != null) {
				requestValidity.isValid = false;
				requestValidity.msg = "not_available_for_nap";
				return requestValidity;
			}

			requestValidity.isValid = true;
			requestValidity.msg = string.Empty;
			return requestValidity;
		}

        public List<NAPact> ListPacts {
            get { return _pacts; }
        }
    }
}
