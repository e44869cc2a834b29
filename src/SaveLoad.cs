/*
 * Saves a running game to a binary file for a numbered slot under the persistent data path, and
 * restores it from there. Save and Load only schedule the work: each starts a coroutine on
 * Shell.Instance that waits for the end of the frame and then runs DoSave or DoLoad. DoSave
 * collects scene and model objects into a SaveData and writes it with the formatter built by
 * getBinaryFormatter. DoLoad reads the file back with an identically built formatter and rebuilds
 * the game in a fixed order of steps. The static state field marks the saving, loading and
 * afterLoad phases, and LoadingDoneEvent is rebuilt and raised once on every load.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Assets.scripts.SaveLoad.Surrogates;
using System.Collections.Generic;
using Models;
using AI;
using NAP;
using System.Linq;

/// <summary>
/// All members shown are static; the FindObjectsOfType and FindObjectOfType calls used without a
/// prefix are the static methods inherited from UnityEngine.Object.
/// </summary>
public class SaveLoad : MonoBehaviour {

	//A Slot 0 is the default (non-interruptive) Slot used to save and continue when the game is fired back up.
	private static int defaultContinueGameSlot = 0;

	/// <summary>
	/// DoSave sets this to saving and resets it to idle in its finally block. DoLoad moves it from
	/// loading to afterLoad while LoadingDoneEvent runs, then back to idle.
	/// </summary>
	public static States state;
	private static EventHandler saveLoadEvent;

	public enum States {
		idle, saving, loading, afterLoad
	}

	/// <summary>
	/// DoLoad sets this to null before each load, so any handler added before a load is dropped. It
	/// is then refilled with afterLoadTesting and each enemy alliance's afterLoad, and raised with
	/// a null sender.
	/// </summary>
	public static event EventHandler LoadingDoneEvent;

	/// <summary>
	/// The NaN default means "leave the camera distance as it is", because DoSave only overwrites
	/// save.camera.distance when the value is not NaN.
	/// </summary>
	public static void SaveForContinue(float lastzoomdistance = Single.NaN){
		Save (defaultContinueGameSlot, lastzoomdistance);
	}

	/// <summary>
	/// This returns at once and the file is written later, at the end of the frame, so callers
	/// cannot expect the file to be there or updated right after the call.
	/// </summary>
	public static void Save(int slot, float lastzoomdistance = Single.NaN)
	{
		Shell.Instance.StartCoroutine(ExecSaveOnFrameEnd(slot, lastzoomdistance));
	}

	private static System.Collections.IEnumerator ExecSaveOnFrameEnd(int slot, float lastzoomdistance)
	{
		// Waiting for the end of the frame makes the save run after this frame's updates and
		// rendering, not in the middle of the caller's own update.
		yield return new WaitForEndOfFrame ();
		Debug.LogWarning ("handle save now");
		DoSave (slot, lastzoomdistance);
	}

	private static System.Collections.IEnumerator ExecLoadOnFrameEnd(int slot) 
	{
		// The load is deferred the same way as the save, so Load and Continue return before any
		// game state has changed.
		yield return new WaitForEndOfFrame ();
		Debug.LogWarning ("handle load now");
		DoLoad (slot);
	}
	/// <summary>
	/// The slot is not checked. Slot 3 maps to persistentDataPath/savegame3.bin, and a slot of -1
	/// maps to "savegame-1.bin".
	/// </summary>
	public static string getSaveFilePath(int slot){
		return Path.Combine (Application.persistentDataPath, "savegame" + slot + ".bin");
	}

	public static bool canContinue(){
		string path = getSaveFilePath(defaultContinueGameSlot);
		return File.Exists(path);
	}
	/// <summary>
	/// File.Delete does not throw for a missing file, so calling this when canContinue is false
	/// does nothing.
	/// </summary>
	public static void destroyContinueGame(){
		string path = getSaveFilePath(defaultContinueGameSlot);
		File.Delete(path);
	}


	public static void Load(int slot)
	{
		Shell.Instance.StartCoroutine(ExecLoadOnFrameEnd(slot));
	}

	public static void Clear(int slot) {
		DoClearSaveGame(slot);
	}

	public static bool HasSaveGame(int slot) {
		return hasSaveGame (slot);
	}

	/// <summary>
	/// The logo is hidden at once, while the load itself only runs at the end of the frame.
	/// </summary>
	public static void Continue() {
		LogoController.Instance.HideLogo ();
		Load(defaultContinueGameSlot);
	}

	/// <summary>
	/// A new formatter is built on every call, so saving and loading each get the same surrogate
	/// list and binder. A type registered on only one side would not round-trip. Every surrogate is
	/// registered for StreamingContextStates.All, so each one applies in any context.
	/// </summary>
	public static BinaryFormatter getBinaryFormatter() {
		var formatter = new BinaryFormatter();
		//This SurrogateSelector Class replaces the Unity Vector3 Class with the custom ones created to get rid of the cyclic dependencies.
		var ss = new SurrogateSelector();
		ss.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), new Vector3SerializationSurrogate());
		ss.AddSurrogate(typeof(Quaternion), new StreamingContext(StreamingContextStates.All), new QuaternionSerializationSurrogate());
		ss.AddSurrogate(typeof(Texture2D), new StreamingContext(StreamingContextStates.All), new Texture2DSerializationSurrogate());
		ss.AddSurrogate(typeof(Color), new StreamingContext(StreamingContextStates.All), new ColorSerializationSurrogate());
		ss.AddSurrogate(typeof(System.Random), new StreamingContext(StreamingContextStates.All), new RandomSerializationSurrogate());
		//generates surrogates for the views,ai minister,ai,player,gameObject classes
		ss.AddSurrogate(typeof(TBOrbitMod), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<TBOrbitMod>());
		ss.AddSurrogate(typeof(AllianceModel), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<AllianceModel>());
		ss.AddSurrogate(typeof(NationModel), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<NationModel>());

		//generates gameobject surrogates
		ss.AddSurrogate(typeof(Weapon), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Weapon>());
		ss.AddSurrogate(typeof(Rocket), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Rocket>());
		ss.AddSurrogate(typeof(Rocket_Intercept), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Rocket_Intercept>());
		ss.AddSurrogate(typeof(Missile), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Missile>());
		ss.AddSurrogate(typeof(Rocket_Intercept_Crazy), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Rocket_Intercept_Crazy>());
		ss.AddSurrogate(typeof(Satellite), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Satellite>());
		ss.AddSurrogate(typeof(Paratrooper), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Paratrooper>());
		ss.AddSurrogate(typeof(IronDome), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<IronDome>());
		ss.AddSurrogate(typeof(StealthBomber), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<StealthBomber>());
		ss.AddSurrogate(typeof(IronDomeTarget), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<IronDomeTarget>());
		ss.AddSurrogate(typeof(EMPField), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<EMPField>());
		ss.AddSurrogate(typeof(ArsenalThrower), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<ArsenalThrower>());
		ss.AddSurrogate(typeof(city), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<city>());
		//generates AI surrogate
		ss.AddSurrogate(typeof(TechTree), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<TechTree>());
		ss.AddSurrogate(typeof(TechTreeSuperWeapon), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<TechTreeSuperWeapon>());
		ss.AddSurrogate(typeof(SuperWeaponManagerModel), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<SuperWeaponManagerModel>());
		ss.AddSurrogate(typeof(DecisionMap), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<DecisionMap>());
		ss.AddSurrogate(typeof(DecisionMapEntry), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<DecisionMapEntry>());
		ss.AddSurrogate(typeof(RocketMap), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<RocketMap>());
		ss.AddSurrogate(typeof(RocketMapEntry), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<RocketMapEntry>());
		ss.AddSurrogate(typeof(TitForTat), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<TitForTat>());
		ss.AddSurrogate(typeof(TFTEntry), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<TFTEntry>());
		ss.AddSurrogate(typeof(FirstStrike.Player.PlayerSelection), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<FirstStrike.Player.PlayerSelection>());
		ss.AddSurrogate(typeof(Subcommandante), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Subcommandante>());
		ss.AddSurrogate(typeof(General), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<General>());
		ss.AddSurrogate(typeof(Order), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<Order>());
		ss.AddSurrogate(typeof(DefenseMinister), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<DefenseMinister>());
		ss.AddSurrogate(typeof(InteriorMinister), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<InteriorMinister>());
		ss.AddSurrogate(typeof(ResearchMinister), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<ResearchMinister>());
		ss.AddSurrogate(typeof(FirstStrike.Player.AIPlayer), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<FirstStrike.Player.AIPlayer>());
		ss.AddSurrogate(typeof(FirstStrike.Player.HumanPlayer), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<FirstStrike.Player.HumanPlayer>());

		//generates surrogate for the unique MonoBehaviors
		ss.AddSurrogate(typeof(AISettings), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<AISettings>());
		ss.AddSurrogate(typeof(OrderQueue), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<OrderQueue>());
		// Each closed generic type is a separate type to the selector, so LimitedStack<Order> and
		// LimitedStack<int> are registered one by one.
		ss.AddSurrogate(typeof(LimitedStack<Order>), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<LimitedStack<Order>>());
		ss.AddSurrogate(typeof(LimitedStack<int>), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<LimitedStack<int>>());
		ss.AddSurrogate(typeof(HighlightController), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<HighlightController>());
		ss.AddSurrogate(typeof(FirstStrikeController), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<FirstStrikeController>());
		ss.AddSurrogate(typeof(SuperWeaponController), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<SuperWeaponController>());
		ss.AddSurrogate(typeof(GameModel), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<GameModel>());
		ss.AddSurrogate(typeof(NationSelection), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<NationSelection>());
		ss.AddSurrogate(typeof(NAPact), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<NAPact>());
		ss.AddSurrogate(typeof(NAPManager2), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<NAPManager2>());
		ss.AddSurrogate(typeof(NAPRequest2), new StreamingContext(StreamingContextStates.All), new SaveLoadSerializationSurrogate<NAPRequest2>());

		formatter.SurrogateSelector = ss;
		// The binder decides which runtime type each stored type name resolves to when the file is
		// read.
		formatter.Binder = new SaveGameBinder();

		return formatter;
	}

	/// <summary>
	/// If the slot has no file, this silently does nothing.
	/// </summary>
	private static void DoClearSaveGame(int slot) {
		string filePath = getSaveFilePath(slot);
		if (File.Exists (filePath)) {
			File.Delete (filePath);
		}
	}

	private static bool hasSaveGame(int slot) {
		string filePath = getSaveFilePath(slot);
		if (File.Exists (filePath)) {
			return true;
		}
		return false;
	}

	private static void DoLoad(int slot) {
		string filePath = getSaveFilePath (slot);

		var gamemodel = Shell.Instance.Game;
		var menuswitcher = (Menuswitcher)Shell.Instance.Game.View.GetMenuSwitcher ();
		// The launching flag is cleared even when no save file exists, because this runs before
		// the file check.
		if (menuswitcher.irl.launching) {
			menuswitcher.irl.launching = false;
		}

		// Clearing the event first keeps handlers from an earlier load from running again on this
		// load.
		LoadingDoneEvent = null;
		LoadingDoneEvent += afterLoadTesting;

		if(File.Exists(filePath))
		{
			// Destroy in-flight rockets
			menuswitcher.irl.DestroyMyRockets ();

			state = States.loading;
			gamemodel.InitGameForLoad();
			SaveLoadUtil.BeforeLoadCleanUp();

			UnityEngine.Debug.Log ("Loading game from " + filePath);

			var formatter = getBinaryFormatter();
			FileStream file = null;
			SaveData save = null;
			// The finally block closes the file even when Deserialize throws. The exception still
			// leaves DoLoad, so the steps below are skipped and state stays at loading.
			try{
				file = File.Open(filePath,FileMode.Open);
				save = (SaveData)formatter.Deserialize(file);
				UnityEngine.Debug.Log ("data loaded");
			}finally{
				UnityEngine.Debug.Log ("File Close Finaly");
				if(file!=null)
					file.Close ();
			}
			//Kind of a single cascading process, each script/call is kind of a domino line so to speak and 
			//should not be changed unless other dependent scripts get the change as well.

			// 1. rocketmap //set up the rockets, also ready to update cities when clear for potential lethal missile (*important)
			RocketMap.LoadInstance(save.rocketMap);
			// Both maps must be loaded before the interceptor relaunch below, which looks up
			// targets in save.rocketMap.
			DecisionMap.LoadInstance (save.decisionMap);
			// Each super weapon manager entry in SaveLoadMetaInfo.swmms is matched to its alliance
			// by name and handed to that manager's afterLoad.
			foreach (var swsmm in SaveLoadMetaInfo.swmms) {
				SaveLoadUtil.GetAllianceByName (swsmm.alliance).SuperWeaponManager.afterLoad(swsmm);
			}

			// 1.5 Relaunch Rockets in flight
			foreach (var rocket in save.rockets_Intercept) {
				// The target is looked up first among map entries whose ReturnRocket is a live
				// object with a matching ID. The condition uses Unity's bool conversion, which is
				// false for null or destroyed objects. If that fails, the rocket map's Weapons
				// list is searched. If both fail, the interceptor is not relaunched.
				RocketMapEntry entry = save.rocketMap.Map.FirstOrDefault (r => r.ReturnRocket && r.ReturnRocket.ID == rocket.targetWeaponID); 
				Weapon targetWeapon = entry != null ? entry.ReturnRocket : null;


				if (targetWeapon == null)
					targetWeapon = save.rocketMap.Weapons.FirstOrDefault (r => r.ID == rocket.targetWeaponID);
				
				if(targetWeapon != null)
				{
					rocket.LaunchAt (targetWeapon.gameObject);
				}
			}

			// Same target lookup as above, but the crazy interceptor is relaunched together with
			// its saved realmissile.
			foreach (var rocket in save.rockets_Intercept_Crazy) {
				RocketMapEntry entry = save.rocketMap.Map.FirstOrDefault (r => r.ReturnRocket && r.ReturnRocket.ID == rocket.targetWeaponID); 
				Weapon targetWeapon = entry != null ? entry.ReturnRocket : null;


				if (targetWeapon == null)
					targetWeapon = save.rocketMap.Weapons.FirstOrDefault (r => r.ID == rocket.targetWeaponID);

				if(targetWeapon != null)
					rocket.LaunchAt (targetWeapon.gameObject,rocket.realmissile);
			}

			// 2. menuswitcher //set the tech trees
			//   //set up capital to check if destroyed (*important)
			menuswitcher.updateTechTree ();

			// The player's tech tree runs afterLoad only after the menu switcher has refreshed the
			// tech trees.
			gamemodel.GetPlayerAlliance ().GetTechTree ().afterLoad ();

			//PlayerView/Starguard set up 
			menuswitcher.playerscript.totaltime = save.totaltime;

			// 3. texture to paint cities, territory, and fog of war
			var lut = UnityEngine.Object.FindObjectOfType<LookUpTextureColor> ();
			var wtc = lut.gameObject.GetComponent<WriteTextureColor> ();
			// The saved textures are encoded to PNG and loaded into the existing live textures.
			// Objects that already hold those texture references see the restored pixels without
			// being rewired.
			lut.tex.LoadImage (save.texCaster.EncodeToPNG ());
			wtc.tex.LoadImage (save.tex.EncodeToPNG ());
			wtc.originaltexture.LoadImage (save.oriTex.EncodeToPNG ());

			// Only expansions whose target is still in the getaquired state are resumed. The
			// target is set back to idle first, then the attacker's interior agent restarts
			// ExpandTo from the saved progress value.
			foreach (var expansionInfo in SaveLoadMetaInfo.expansions) {
				NationModel attacker = SaveLoadUtil.GetNationByName (expansionInfo.attacker);
				NationModel target = SaveLoadUtil.GetNationByName (expansionInfo.target);
				if (target.CurrentState != NationState.States.getaquired)
					continue;
				target.CurrentState = NationState.States.idle;
				Agent agent = SaveLoadUtil.getAgent (attacker, Subcommandante.Ministers.INTERIOR);

				attacker.ExpandTo(agent, target, expansionInfo.progress);
			}

			// Set fog of war
			if(gamemodel.GetPlayerAlliance().GetTechTree().GetLevel(TechTree.Branches.RECON) == 0) {
				menuswitcher.StartCoroutine(WriteFogAlpha.Instance.StartFog());
			} else {
				menuswitcher.StartCoroutine(WriteFogAlpha.Instance.EndFogOfWar());
			}

			menuswitcher.citymanag.calculatePopulation ();

			// Only enemy alliances are hooked here. Handlers run in the order they were added, so
			// afterLoadTesting runs before the alliances' afterLoad.
			foreach(var name in FirstStrike.Player.PlayerSelection.Instance.EnemyAllianceNameList)
			{
				AllianceModel am = SaveLoadUtil.GetAllianceByName (name);
				LoadingDoneEvent += am.afterLoad;
			}
			// state reads afterLoad only while the event's handlers run, and it is set back to
			// idle right after they finish.
			state = States.afterLoad;
			if (LoadingDoneEvent != null)
				LoadingDoneEvent(null,new EventArgs());

			state = States.idle;

			// The game is started before the saved zoom distance and NAP requests are applied, and
			// it is resumed only after AfterLoadGame.
			menuswitcher.Do_StartGameForLoad ();
			menuswitcher.lastzoomdistance = save.camera.distance;

			// The returned flag is kept until the camera has been restored, and it then decides
			// whether the diplomacy menu opens.
			var napNotified = NAP.NAPManager2.Instance.afterLoad (save.napRequests);
			//OK, OK, OK, ready to load cities and / or batteries (*important)
			gamemodel.AfterLoadGame();
			gamemodel.ResumeGame ();

			// The camera state is copied back first, and then the camera is zoomed to the saved
			// distance.
			menuswitcher.camorbit.CopyFrom (save.camera);
			menuswitcher.camorbit.EnableAndZoomTo (save.camera.distance);


			if (napNotified) {
				menuswitcher.ChangeToMenu (Menuswitcher.MainMenus.Diplomacy_2d);
			}
		}else{
			UnityEngine.Debug.Log ("no save file found: " + filePath);
		}	
	}

	/// <summary>
	/// Reads each nation view model's CurrentState and logs an error naming the nation when that
	/// read throws NullReferenceException.
	/// </summary>
	public static void afterLoadTesting(System.Object sender,EventArgs args)
	{
		var alliances = Shell.Instance.Game.GetAlliancesList();
		var aviews = FindObjectsOfType<AllianceView>();
		var nviews = GameModel.UnityNationViews;
		var nnviews = FindObjectsOfType<NationView>();
		List<NationModel> nmodels = new List<NationModel>();
		UnityEngine.Object nations = GameObject.Find("Nations");
		foreach(NationView view in nviews)
		{
			nmodels.Add(view.GetModel());
			try{
				NationState.States s = view.GetModel().CurrentState;
			}catch(NullReferenceException)
			{
				Debug.LogError(view.GetModel().NationName+" has no state!");
			}
		}
	}

	private static void DoSave(int slot, float lastzoomdistance = Single.NaN) {
		//the gamemodel saves all the other state that is relevant but not scattered around unity.
		var gamemodel = Shell.Instance.Game;

		var gamestate = gamemodel.GetGameState ();
		// The method returns in these states before state is set to saving, so an early return
		// leaves state unchanged and writes no file.
		if (gamestate == GameModel.State.Init || gamestate == GameModel.State.Stopped || gamestate == GameModel.State.Reset) {
			UnityEngine.Debug.Log ("Game is not in a savable state:" + gamestate);
			return;
		}
			

		string filePath = getSaveFilePath (slot);



		state = States.saving;
		var menuswitcher = (Menuswitcher)Shell.Instance.Game.View.GetMenuSwitcher();
		SaveData save = new SaveData(); 
		//1. as it is now held seperate from the rocketmap at all times.
		save.rocketMap = RocketMap.Instance;
		save.decisionMap = DecisionMap.Instance;
		//2. we reconstruct the game using the menuswitcher
		//also since the gamemodel may need to refresh actively
		save.gameModel = gamemodel;

		//3. one of these is enough to refresh cities and batteries
		save.totaltime = menuswitcher.playerscript.totaltime;
		save.cities = menuswitcher.citymanag.allcities;
		save.camera = menuswitcher.camorbit;
		save.napManager = NAP.NAPManager2.Instance;
		save.nationSelection = GameObject.FindObjectOfType<PlayerView>().nationSelection;
		// One entry is stored per NAPRequestProgressView in the scene. With no views the array is
		// empty, and DoLoad passes it to NAPManager2.afterLoad.
		NAPRequestProgressView[] progressViews = FindObjectsOfType(typeof(NAPRequestProgressView)) as NAPRequestProgressView[];
		save.napRequests = new NAPRequest2[progressViews.Length];
		for (int i = 0; i < progressViews.Length; i++) {
			save.napRequests [i] = progressViews [i].NAPRequest;
		}


		//this is for automatic save every x-interval
		if(!Single.IsNaN(lastzoomdistance))
			save.camera.distance = lastzoomdistance;


		//If weapons other than the rockets have functioning info pages
		//this is where they'd get serialized
		save.rockets_Intercept = FindObjectsOfType(typeof(Rocket_Intercept)) as Rocket_Intercept[];
		save.rockets_Intercept_Crazy = FindObjectsOfType(typeof(Rocket_Intercept_Crazy)) as Rocket_Intercept_Crazy[];
		
		//4. for ais, alliances and nations
		//AI classes probably can be discarded since they mostly have to do with a manually controlled AI other than FX
		//and partially with a branching tree for FF personalities but due to the dynamic nature
		//of the personalities its more or less worthless to serialize
		save.alliances = gamemodel.GetAlliancesList();
		var nviews = GameModel.UnityNationViews;
		save.nations = new List<NationModel>();
		foreach(NationView view in nviews)
		{
			save.nations.Add(view.GetModel());
		}

		// 5. Serialize Super Weapon Managers and their devices
		save.superWeapons.AddRange((FindObjectsOfType(typeof(IronDome)) as IronDome[]));
		save.superWeapons.AddRange((FindObjectsOfType(typeof(ArsenalThrower)) as ArsenalThrower[]));
		save.empFields.AddRange((FindObjectsOfType(typeof(EMPField)) as EMPField[]));

		//Serialize Texture2D stuff
		var lut = FindObjectOfType<LookUpTextureColor>();
		var wtc = lut.gameObject.GetComponent<WriteTextureColor>();
		save.texCaster = lut.tex;
		save.tex = wtc.tex;
		save.oriTex = wtc.originaltexture;

		//5.5 Serialize highlighter
		save.hc = FindObjectOfType<HighlightController>();
		//6. Unique Editor Components
		save.fsc = FindObjectOfType<FirstStrikeController>();
		SuperWeaponController[] swcs = FindObjectsOfType<SuperWeaponController>();
		// Only controllers with SlotInt 0 or 1 are kept, and any other slot is not saved. If two
		// controllers share a slot, the one found later in the loop wins.
		foreach(var swc in swcs)
		{
			if(swc.SlotInt == 0){
				save.swc0 = swc;
				Debug.LogWarning("add swc 0");
			}else if(swc.SlotInt == 1){
				save.swc1 = swc;
				Debug.LogWarning("add swc 1");
			}
		}

		var formatter = getBinaryFormatter();
		UnityEngine.Debug.Log ("Saving to "+filePath);
		// File.Create truncates any existing file in the slot. If Serialize throws, the file is
		// still closed and state is reset, and the partly written file stays on disk.
		FileStream file = File.Create(filePath);
		try{
			formatter.Serialize (file, save);
		}finally{
			file.Close ();
			//Done or crashed, the save is no longer running
			state = States.idle;
		}

		UnityEngine.Debug.Log ("Saving Done");
	}

	/// <summary>
	/// Calls UpdateResearch five times on each of four branches of the player's tech tree, 20 calls
	/// in all.
	/// </summary>
	public static void testRandom()
	{
		AllianceModel am = Shell.Instance.Game.GetPlayerAlliance();
		TechTree tt = am.GetTechTree();

		for(int i=0;i<5;i++)
		{
			tt.UpdateResearch(TechTree.Branches.EFFICIENCY);
			tt.UpdateResearch(TechTree.Branches.MISSILE);
			tt.UpdateResearch(TechTree.Branches.NATION);
			tt.UpdateResearch(TechTree.Branches.RECON);
		}

	}
}
