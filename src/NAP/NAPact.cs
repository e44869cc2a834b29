using System.Collections.Generic;
using Models;
using UnityEngine;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace NAP {
	public class NAPact : ISaveLoad {
		//orange, cyan, blue, indigo, bb-indigo, purple!
		static Color[] pactColors = new Color[] {
			new Color(232/255f, 161/255f, 51/255f, 1f),
			new Color( 35/255f, 170/255f,220/255f, 1f),
			new Color(  0/255f, 113/255f,188/255f, 1f),
			new Color( 46/255f,  95/255f,216/255f, 1f),
			new Color(121/255f, 119/255f,253/255f, 1f),
			new Color(109/255f, 68/255f,  221/255f, 1)
		};
		/// <summary>
		/// Shared across all pacts: one flag per colour, and slot 0 is kept for the pact containing
		/// the human player.
		/// </summary>
		static bool[]  pactOccupied =                new bool[6];

		bool[]	pactOccupiedCacheForAfterload;
		
		/// <summary>
		/// Gets the ID. Negative if value has not been set yet. -1 if pact was released. In the latter
		/// case, discard reference to this NAPact, because it cannot be used again.
		/// </summary>
		public int ID { get; private set; }

		public void Add(AllianceModel alliance) {
			members.Add(alliance);
		}
		
		public void Release() {
			members.Clear();
			// Runs before ID becomes -1 so the right slot is freed; calling Release twice would
			// index -1 and throw.
			pactOccupied[ID] = false;
			ID = -1;
		}
		
		public bool Contains(AllianceModel alliance) {
			return members.Contains(alliance);
		}
		
		public int CountMembers {get {return members.Count;}}

		/// <summary>
		/// Throws for a released pact because ID is then -1.
		/// </summary>
		public Color PactColor { get { return pactColors[ID]; } }

		public List<AllianceModel> ListOfMembers{get {return members;}}
	
		List<AllianceModel> members = new List<AllianceModel>();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NAP.NAPact"/> class.
		/// </summary>
		/// <param name="alliancesToAdd">Alliances to add. If there is a human alliance, assign human pact ID to this NAPact</param>
		public NAPact(List<AllianceModel> alliancesToAdd) {
			foreach (AllianceModel alliance in alliancesToAdd) {
				Add(alliance);
			}
			AssignID();
		}

		// Assigns a free ID that matches a color isnt in use
		private void AssignID() {
			ID = -1;
			foreach(AllianceModel alliance in members) {
				if (alliance.IsHuman) {
					// A human member always takes slot 0 without checking whether it is already
					// occupied.
					ID = 0;
					pactOccupied[ID] = true;
					return;
				}
			}
			if (ID == -1) {
				// Non-human pacts search from 1; when slots 1 to 5 are all taken the exception
				// below is thrown.
				for (int i = 1; i < pactOccupied.Length; i++) {
					if (!pactOccupied[i]) {
						ID = i;
						pactOccupied[ID] = true;
						return;
					}
				}
			}
			throw new Exception("never should reach this line");
		}
		
		/// <summary>
		/// Save the specified info.
		/// </summary>
		/// <param name="info">Info.</param>
		public void Save(SerializationInfo info) {
			SaveLoadUtil.WriteAllianceNamesList(members, info, "members");
			info.AddValue("ID", ID);
			// The whole shared table is written with every pact, so each saved pact carries a full
			// copy.
			info.AddValue("pactOccupied", pactOccupied);
		}
		
		public object Load(SerializationInfo info) {
			
			members = SaveLoadUtil.GetAllianceByNameList(
				info,
				"members");
			ID = (int)info.GetValue("ID", typeof(int));
			pactOccupiedCacheForAfterload = (bool[])info.GetValue("pactOccupied", typeof(bool[]));
			// The table is swapped only after loading finishes, so AssignID calls during loading
			// still see the old table.
			SaveLoad.LoadingDoneEvent += new EventHandler(afterLoad);
			return this;
		}
		
		private void afterLoad(System.Object sender, EventArgs args) {
			// Every loaded pact registers this handler, so the last one to run decides the final
			// table.
			pactOccupied = pactOccupiedCacheForAfterload;
		}
	}
}
