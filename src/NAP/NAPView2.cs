using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Models;
using Facet.Combinatorics;

namespace NAP {
	/// <summary>
	/// Note: This class relies on an event in GameManager,
	/// to know when a game model has been fully initialized, and then listen to emblem click events.
	/// </summary>
	public class NAPView2 : GameStatusListenerMonoBehaviour {
		public static NAPView2 Instance { get { return _instance; } }
		private static NAPView2 _instance = null;

		[Header("UI")]
		public GameObject napListEntryPrefab;
		public GameObject btnBack;
		public tk2dUIItem btnCreatePact;
		public tk2dUIItem btnReleasePact;
		public NAPRequestProgressView progressView;
		public float emblemRadius = 0.65f;
		[Header("Vectrosity")]
		public VectorSegmentTD[] vectorSegments;
		public GameObject pactLineOnGlobePrefab;

		private float sectionRotation;
		private List<GameObject> listPactLinesOnGlobe = new List<GameObject>();
		private Dictionary<UsedAlliances.AllianceName, NAPListEntry> listEntries
			= new Dictionary<UsedAlliances.AllianceName, NAPListEntry>();

		[Header("Misc")]
		public bool IsShown;
		private UsedAlliances.AllianceName focusedAllianceName;
		private List<AllianceModel> alliances;

		/// <summary>
		/// Metainfo on implementation: 
		/// * initialised at view Open
		/// * if initialised, then called at NAP update event
		/// * when user clicks btnCreatePact or btnCancelPact or a similar node, recreate all lines/rings from scratch, and assign event handling to new rings, run 2nd
		/// * update can happen anytime because pact could be broken by wars outside of players own view
		/// </summary>
		private bool NAPUpdateRunning;
		private bool NAPUpdatedQueued;



		public NAPView2() {
			
		}

		public void Awake() {
			alliances = new List<AllianceModel>();
			if (_instance == null) {
				_instance = this;
			}
		}

		public void Start() {
			SetupGameStatusListener();

			btnBack.transform.localPosition = new Vector3(0f, -emblemRadius, 5f);
			btnBack.SetActive(true);
		}

		public void OnDestroy() {
			TearDownGameStatusListener();
		}

		public void Enter() {
			IsShown = true;
			progressView.gameObject.SetActive(false);
			NAPManager2.Instance.NAPUpdatedEvent2 += OnNAPUpdateEvent;
			OnNAPUpdateEvent(true);
		}

		public void Exit() {
			NAPManager2.Instance.NAPUpdatedEvent2 -= OnNAPUpdateEvent;
			ClearEmblemRing();
			ClearPactLines();

			IsShown = false;
		}

		/// <summary>
		/// Assumes NAPManager.ListPactIDs to be correct
		/// Does not accept concurrent calls (9 threads, first 1 through, 2 second, start 3, left 4 end, third finish)
		/// therefore should queue up 1 more NAPUpdate if already updating. 
		/// Briefly disables user input until all updates are done.
		/// </summary>
		private void OnNAPUpdateEvent(bool reactivateBackButton) {
			// Re-entrant calls during an update only set the queued flag, so at most one extra
			// pass runs after the current one and any further calls are folded into it.
			if (!NAPUpdateRunning) {
				NAPUpdateRunning = true;
				// An empty list means the game-start handler has not run yet, so the ring is built
				// here; it stays empty and nothing is drawn while a save or load is running (state not idle).
				if (alliances.Count == 0) {
					Debug.LogError("THIS SHOLD NEVER BE CALLED AND IS NOT SAFE. CHECK IT. IT MAY HAVE SEVERE CONSEQUENCES");
					HandleGameStateStarted();
				}
				if (alliances.Count > 0) {
					UpdateEmblemRing();
					UpdatePactLines();
				}
				NAPUpdateRunning = false;
				if (NAPUpdatedQueued) {
					NAPUpdatedQueued = false;
					// The queued pass passes false so only the outermost call decides whether the
					// back button is reactivated.
					OnNAPUpdateEvent(false);
				}
			} else {
				NAPUpdatedQueued = true;
			}
			if (reactivateBackButton) {
				btnBack.SetActive(true);
			}
		}

		/// <summary>
		/// Creates a ring of alliance buttons/emblems
		/// </summary>
		private void UpdateEmblemRing() {
			ClearEmblemRing();
			NAPListEntry listNode;
			int i = 0;
			float calculatedRotation = 0f;
			foreach (AllianceModel alliance in alliances) {
				listNode = Instantiate(napListEntryPrefab).GetComponent<NAPListEntry>();
				listNode.SetAllianceModel(alliance);

				listNode.transform.SetParent(transform);

				//offset the calculated rotation by -pi (-180 deg), +sectionRotation, because human alliance cannot form peace with human alliance. It will simply be omitted.
				calculatedRotation = (sectionRotation * i) - Mathf.PI + sectionRotation;
				
				listNode.Delta = calculatedRotation;

				//Set pos & rot
				listNode.transform.localPosition = new Vector3(Mathf.Sin(calculatedRotation), Mathf.Cos(calculatedRotation), 0f) * emblemRadius;
				listNode.transform.localRotation = Quaternion.identity;
				listNode.gameObject.SetActiveRecursively(true);
				float ringWidth = listNode.ring.GetComponent<Renderer>().bounds.size.x;
				//set text displayName anchor on alliance model and rotate so it lies on the perimeter nicely
				if (listNode.transform.localPosition.x < 0f) {
					listNode.displayName.anchor = TextAnchor.LowerRight;
					listNode.displayName.transform.localPosition = new Vector3(-ringWidth * .5f, -ringWidth * .5f,  0f);
				} else {
					listNode.displayName.anchor = TextAnchor.LowerLeft;
					listNode.displayName.transform.localPosition = new Vector3(ringWidth * .5f, -ringWidth * .5f, 0f);
				}

				Vector3 textPosOnPerimeter = listNode.transform.localPosition + listNode.displayName.transform.localPosition;
				float displayTextRotation;
				float r = Mathf.Sqrt((textPosOnPerimeter.x * textPosOnPerimeter.x + textPosOnPerimeter.y * textPosOnPerimeter.y));
				// Asin is used whenever y is nonzero; Acos covers only the y == 0 case.
				if (textPosOnPerimeter.y != 0f) {
					displayTextRotation = Mathf.Asin(textPosOnPerimeter.y/r);
				} else {
					displayTextRotation = Mathf.Acos(textPosOnPerimeter.x/r);
				}
				// Left-side labels get the mirrored angle so their text tilts the same way as on
				// the right side.
				if (listNode.transform.localPosition.x < 0f) {
					displayTextRotation = -displayTextRotation;
				}
				listNode.rotHandle.Rotate(new Vector3(0, 0, displayTextRotation / Mathf.PI *180));

				//if it is not the human player alliance model, register a click event to view
				if (!alliance.IsHuman) {
					listNode.GetComponentInChildren<tk2dUIItem>().OnClickUIItem += OnUIItemClick;
				}

				// Add throws on a duplicate name, so the ring must be cleared first, which is why
				// ClearEmblemRing runs at the top.
				listEntries.Add(alliance.Name, listNode);

				i++;
			}			
		}

		private void ClearEmblemRing() {
			foreach(KeyValuePair<UsedAlliances.AllianceName, NAPListEntry> kvp in listEntries) {
				kvp.Value.gameObject.GetComponentInChildren<tk2dUIItem>().OnClickUIItem -= OnUIItemClick;
				Destroy(kvp.Value.gameObject);
			}
			listEntries.Clear();
		}

		/// <summary>
		/// Connect node to node.
		/// </summary>
		private void UpdatePactLines() {
			// Ring segments are touched only while the view is shown, but globe lines are rebuilt
			// on every update.
			if (IsShown) {
				ClearPactLines();
			}
			ClearAllPactLinesOnGlobe();
			int pactId;
			Color c;
			foreach (NAPact pact in NAPManager2.Instance.ListPacts) {
				if (IsShown) {
					pactId = pact.ID;
					c = pact.PactColor;
					// Pact ID indexes vectorSegments directly, so the array needs at least as many
					// entries as NAPact has colour slots.
					vectorSegments[pactId].singlelines = new float[pact.CountMembers];

					// just fill temp list, sort it and get 
					// first and last delta to set offset, and
					// subtract first from last to get degree 
					List<float> listDelta = new List<float>();
					for (int i = 0; i < pact.CountMembers; i++) {
						UsedAlliances.AllianceName allianceName = pact.ListOfMembers.ElementAt(i).Name;
						try {
							listDelta.Add(listEntries[allianceName].Delta);
						} catch (KeyNotFoundException e) {
							Debug.LogWarning(e);
						}
						// Unlike the lookup above, this one is not guarded and throws if the
						// member has no ring entry.
						vectorSegments[pactId].singlelines[i] = (listEntries[allianceName].Delta) / Mathf.PI *180;
						listEntries[allianceName].SetColor(c);
					}
					listDelta.Sort();
					// Spans from the smallest to the largest member angle in degrees; angles
					// -2pi/3 and pi/3 give 180 degrees starting at -120.
					vectorSegments[pactId].segmentDegree = (listDelta.Last() - listDelta.First())/(2*Mathf.PI)*360;
					vectorSegments[pactId].offset = listDelta.First()/(2*Mathf.PI)*360;
					vectorSegments[pactId].gameObject.SetActive(true);
				}
				UpdatePactLineOnGlobe(pact);
			}
		}

		private void ClearPactLines() {
			foreach (VectorSegmentTD lineSeg in vectorSegments) {
				lineSeg.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Use pact given to connect the emblem of each member of the pact to another.
		/// </summary>
		/// <param name="pact">Pact.</param>
		private void UpdatePactLineOnGlobe(NAPact pact) {
			// Every unordered pair of members gets its own line, so a pact of n members draws
			// n(n-1)/2 lines.
			Combinations<AllianceModel> listCombinationsOfPairs = new Combinations<AllianceModel>(pact.ListOfMembers, 2);
			GameObject goPactLine;
			Vector3 posFrom;
			Vector3 posTo;
			int numPositions = 30;
			foreach (IList<AllianceModel> pair in listCombinationsOfPairs) {
				posFrom = pair[0].GetEmblemTransform().position;
				posTo = pair[1].GetEmblemTransform().position;

				goPactLine = GameObject.Instantiate(
					pactLineOnGlobePrefab, 
					Vector3.zero, 
					Quaternion.identity);
				goPactLine.name = string.Format("Pact-Line-{0}-{1}",
				                                pair[0].Name.ToString().ToLower(),
				                                pair[1].Name.ToString().ToLower());
				listPactLinesOnGlobe.Add(goPactLine);
				LineRenderer lineRenderer = goPactLine.GetComponent<LineRenderer>();
				Gradient gradient = lineRenderer.colorGradient;
				GradientColorKey[] keys = gradient.colorKeys;
				for (int colorKeyIndex = 0; colorKeyIndex < keys.Length; colorKeyIndex++) {
					// Only RGB is copied; transparency comes from the prefab's alpha keys.
					keys[colorKeyIndex].color = new Color(pact.PactColor.r, pact.PactColor.g, pact.PactColor.b);
				}
				gradient.SetKeys(keys, gradient.alphaKeys);
				lineRenderer.colorGradient = gradient;
				lineRenderer.numPositions = numPositions;
				lineRenderer.textureMode = LineTextureMode.Tile;



				// Parenting to the first member's emblem keeps the line with that emblem.
				goPactLine.transform.SetParent(pair[0].GetEmblemTransform());
				{
					Vector3 currentPos;
					float fractionOfPath;
					for (int posIndex = 0; posIndex < numPositions; posIndex++) {
						// Divides by numPositions - 1 so the first point is exactly posFrom and
						// the last exactly posTo.
						fractionOfPath = Mathf.Clamp(posIndex / (numPositions - 1f), 0f, 1f);
						// Slerp bends the line around the globe centre instead of cutting straight
						// through it.
						currentPos = Vector3.Slerp(posFrom, posTo, fractionOfPath);
						lineRenderer.SetPosition(posIndex, currentPos);
					}
				}
			}
		}

		private void ClearAllPactLinesOnGlobe() {
			foreach (GameObject go in listPactLinesOnGlobe) {
				Destroy(go);
			}
			listPactLinesOnGlobe.Clear();
		}

		public void DrawLineOnGlobeAfterLoad(NAPact pact) {
			UpdatePactLineOnGlobe(pact);
		}

		

		
		private void OnUIItemClick(tk2dUIItem uiItem) {
			if (!progressView.gameObject.activeSelf) {
				// cannot have release and create buttons visible at the same time, e.g. hide the other type of button first
				if (focusedAllianceName != UsedAlliances.AllianceName.NOTSET) {
					btnCreatePact.gameObject.SetActive(false);
					btnCreatePact.OnClick -= CreatePactClicked;
					btnReleasePact.gameObject.SetActive(false);
					btnReleasePact.OnClick -= CancelPactClicked;
				}
				AllianceModel playerAlliance = Shell.Instance.Game.GetPlayerAlliance();
				NAPListEntry npl = uiItem.GetComponentInParent<NAPListEntry>();
				AllianceModel otherAlliance = npl.Model;
				focusedAllianceName = uiItem.GetComponentInParent<NAPListEntry>().Model.Name;

				// if alliances are not in a NAP
				if (!NAPManager2.Instance.AreInNAP(otherAlliance, otherAlliance)) {
					btnCreatePact.transform.position = uiItem.transform.position + npl.transform.localPosition.normalized * .15f;
					btnCreatePact.gameObject.SetActive(true);
					btnCreatePact.OnClick += CreatePactClicked;
				}
					// if player can cancel NAP with clicked alliance 
				else if (NAPManager2.Instance.AreInNAP(otherAlliance, playerAlliance)) {
					btnReleasePact.transform.position = uiItem.transform.position + npl.transform.localPosition.normalized * .15f;
					btnReleasePact.gameObject.SetActive(true);
					btnReleasePact.OnClick += CancelPactClicked;
				} else {
					focusedAllianceName = UsedAlliances.AllianceName.NOTSET;
				}
			}

		}

		private void CreatePactClicked() {
			btnCreatePact.OnClick -= CreatePactClicked;
			btnCreatePact.gameObject.SetActive(false);
			AllianceModel playerAlliance = Shell.Instance.Game.GetPlayerAlliance();
			AllianceModel otherAlliance = listEntries[focusedAllianceName].Model;
			// While a request is pending the back button stays hidden so the player cannot leave
			// mid-request.
			bool requestPending = NAPManager2.Instance.TryNAPRequest(playerAlliance, otherAlliance);
			btnBack.SetActive(!requestPending);
			focusedAllianceName = UsedAlliances.AllianceName.NOTSET;
		}

		private void CancelPactClicked() {
			btnReleasePact.OnClick -= CancelPactClicked;
			btnReleasePact.gameObject.SetActive(false);
			AllianceModel otherAlliance = listEntries[focusedAllianceName].Model;
			NAPManager2.Instance.ReportUserCancelledNAP(otherAlliance);
			focusedAllianceName = UsedAlliances.AllianceName.NOTSET;
		}

		/// <summary>
		/// Local game status changes, only relevant for view to init ring list
		/// </summary>

		public override void HandleGameStateStarted() {
				if (SaveLoad.state == SaveLoad.States.idle) {
					initViewOnGameStart();
				}
		}

		public override void HandleGameStateLoaded() {
			initViewOnGameStart();
		}

		private void initViewOnGameStart() {
			alliances.Clear();
			alliances = Shell.Instance.Game.GetAlliancesList().ToList();
			// Fewer than three alliances would leave at most one other faction besides the player.
			if (alliances.Count < 3) {
				throw new Exception("Race condition on NAPView2::initViewOnGameStart: no alliances at this point");
			}
			int playerAllianceIndex = alliances.IndexOf(Shell
				.Instance.Game.GetPlayerAlliance());//playeralliance is correct
			AllianceModel playerAlliance = alliances[playerAllianceIndex];
			alliances.RemoveAt(playerAllianceIndex);
			// Puts the player in the middle of the list, so the player's emblem lands at the
			// middle slot of the ring.
			alliances.Insert(Mathf.FloorToInt(alliances.Count / 2f), playerAlliance);
			// The +1 reserves an extra empty section so the slots never reach -pi.
			sectionRotation = (2 * Mathf.PI) / (alliances.Count + 1);
		}

		public override void HandleGameStateStopped() {
			// Resets the pact manager before Exit tears down the ring and lines.
			NAPManager2.Instance.Reset();
			Exit();
		}
	}
}
