/*
 * Drives one alliance's computer opponent, and also launches first strikes and handles attack
 * warnings for the player's alliance. Each Act call first lets CheckModeChange move the command
 * mode, then runs the behaviour for that mode, which usually picks an order by a random draw and
 * hands it to the general or one of three ministers. Init subscribes to a static first-strike
 * event shared by all instances, and ReInit subscribes to it and to the game model's global mode
 * events. A first strike raised by one instance reaches every other subscribed instance, which may
 * answer with a counter-strike of its own.
 */
using System;
using Models;
using NAP;
using FirstStrike.Alerts;
using UnityEngine;
using Random=UnityEngine.Random;
using System.Runtime.Serialization;

using AI;

namespace AI
{
/// <summary>
/// Fields such as alliance, decisionMap, _aiSettings and _dme come from Agent; Save and Load carry
/// the order queue and current order along with this class's own state.
/// </summary>
public class Subcommandante : Agent, Models.IMenuSwitcherRelaySender, ISaveLoad
{	
    
	/// <summary>
	/// Backing string for IsAttacking, saved and loaded under its own key.
	/// </summary>
	private string _TMPisAttacking = string.Empty;
	public int index = 0;

	/// <summary>
	/// Passes null to the Agent base; the alliance is set later by InitWithAlliance or ReInit, and
	/// the mode stays StandByAtBeginning until a global mode event arrives.
	/// </summary>
	public Subcommandante() : base(null){
		_commandMode = CommandMode.StandByAtBeginning;
	}
	
	/// <summary>
	/// Standard and TowardsTrueEnding are set by the game model's global events, Crazy and
	/// Surrender by CheckModeChange, and StandByAtBeginning by the constructor and Reset.
	/// </summary>
	public	enum CommandMode
    { 
		StandByAtBeginning,
        TowardsTrueEnding,
        Standard,
        TitForTat,
        Crazy,
        Surrender
    };
	private	CommandMode	 _commandMode;

    // ministersvool
	private DefenseMinister defenseMinister;
	private InteriorMinister interiorMinister;
	private ResearchMinister researchMinister;
	private General general;
	
	/// <summary>
	/// Set by ReportFirstStrikeFrom to the alliance that last struck this one; saved by alliance
	/// name, so Load resolves it back through SaveLoadUtil.
	/// </summary>
	public AllianceModel firstStrikeAttackingAlliance;
	/// <summary>
	/// Latch for CheckForCrazy: set once the scaled nation count passes the upper trigger, and
	/// cleared outside Load only by Init, Reset and TearDown.
	/// </summary>
	private bool isWorldLeader=false;
	/// <summary>
	/// Latch for CheckForSurrender: set once the alliance has held seven or more nations, and
	/// cleared outside Load only by Init, Reset and TearDown.
	/// </summary>
	private bool wasBig=false;
	public SuperWeaponBaseBuilder superWeaponBaseBuilder;
	/// <summary>
	/// Lets the tutorial step in ReportAttackWarning run once per instance; AI alliances set it
	/// without showing anything.
	/// </summary>
	private bool tutorialisdone=false;

	#region subcommandante instantiation and set-up
	
	public event EventHandler<MenuSwitcherRelayArgs> MenuSwitcherRelayEvent;
	/// <summary>
	/// Static, so a single invocation list is shared by every instance: a first strike raised by
	/// any alliance reaches all subscribed instances, and each handler ignores its own strikes and
	/// human alliances.
	/// </summary>
	private static event EventHandler<JumpOnFirstStrikeBandwagonArgs> JumpOnFirstStrikeBandwagonEvent;

    /// <summary>
    /// Selects which subordinate getMinister returns; NONE yields null, and the general has no
    /// entry.
    /// </summary>
    public enum Ministers { NONE, INTERIOR, DEFENSE, RESEARCH };

	/// <summary>
	/// The alliance must be assigned before Init, because Init registers it with the decision map.
	/// </summary>
	public void InitWithAlliance(AllianceModel alliance){
		this.alliance = alliance;
		this.Init();
	}

	/// <summary>
	/// Restores the links that Load leaves unset: alliance, both maps and the tech tree, then lets
	/// each subordinate re-resolve its own state. Unlike Init it does not register with the
	/// decision map, so the _dme restored by Load stays in use.
	/// </summary>
	public void ReInit(DecisionMap decisionMap, RocketMap rocketMap, AllianceModel alliance)
	{
		this.alliance = alliance;
		this.decisionMap = decisionMap;
		this.rocketMap = rocketMap;
		this.techTree = alliance.GetTechTree();
		
		this.general.ReInit();
		this.defenseMinister.ReInit();
		this.interiorMinister.ReInit();
		this.researchMinister.ReInit();

		// setup event handlers
		SetUpGameModelHandlers();
		JumpOnFirstStrikeBandwagonEvent += HandleJumpOnFirstStrikeBandwagonEvent;
	}

	protected override void Init(){
		base.Init();
		// decisionMap must already be set when base.Init returns; RegisterAI returns the entry
		// this instance later reads as DME.
		this._dme = this.decisionMap.RegisterAI(this.alliance);
		this.isWorldLeader = false;
		this.wasBig = false;
	
		// order chain setup
		BuildOrderChain();
		// GameObject.Find returns null when no object has this name, and GetComponent would then
		// throw, so the scene must contain this object before Init runs.
		this.superWeaponBaseBuilder = GameObject.Find("SuperWeaponBaseBuilder").GetComponent<SuperWeaponBaseBuilder>();
		JumpOnFirstStrikeBandwagonEvent += HandleJumpOnFirstStrikeBandwagonEvent;
	}

	/// <summary>
	/// Stores the game model that ActTowardsTrueEnding and CheckForCrazy read later.
	/// </summary>
	public void SetUpGameModelHandlers(){
		// setup event handlers
		this.game  = this.alliance.GetGameModel();
		game.GlobalStandardCommandModeEvent += HandleGlobalStandardCommandModeEvent;
		game.GlobalTowardsTrueEndingCommandModeEvent += HandleGlobalTowardsTrueEndingCommandModeEvent;
		// register as menuswitcher sender
		game.GetMenuSwitcherRelay().RegisterSender(this);
	}

	/// <summary>
	/// Order matters: the decision map is cleaned while alliance is still set, subordinates are
	/// torn down before alliance is cleared, and base.TearDown runs last. Game model handlers are
	/// removed only for AI alliances.
	/// </summary>
	public override void TearDown(){
		// clean event handlers
		if (this.alliance.IsAI) TearDownGameModelHandlers();
		
		this.decisionMap.CleanAIFromMap(this.alliance);

		this.isWorldLeader = false;
		this.wasBig = false;
	
		// order chain destroy
		DestroyOrderChain();
		this.superWeaponBaseBuilder = null;
		this.alliance = null;
		JumpOnFirstStrikeBandwagonEvent -= HandleJumpOnFirstStrikeBandwagonEvent;
		base.TearDown();
	}
	
	private void TearDownGameModelHandlers(){
		game.GetMenuSwitcherRelay().UnregisterSender(this);
		game.GlobalStandardCommandModeEvent -= HandleGlobalStandardCommandModeEvent;
		game.GlobalTowardsTrueEndingCommandModeEvent -= HandleGlobalTowardsTrueEndingCommandModeEvent;
		this.game = null;
	}
	
	private void HandleGlobalStandardCommandModeEvent(object sender, EventArgs e){
		this._commandMode = CommandMode.Standard;
	}

	private void HandleGlobalTowardsTrueEndingCommandModeEvent(object sender, EventArgs e){
		this._commandMode = CommandMode.TowardsTrueEnding;
	}
	
	
	/// <summary>
	/// Runs in every subscribed instance when any alliance first-strikes. Only AI alliances other
	/// than the attacker react: if their preferred target lies in the attacked alliance they
	/// counter-strike it, and if they have no target at all they act on a coin flip.
	/// </summary>
	private void HandleJumpOnFirstStrikeBandwagonEvent(object sender, JumpOnFirstStrikeBandwagonArgs e){
		if (this.alliance.IsAI){
			if (e.AttackingAlliance != this.alliance	){
	
				NationModel targetNation = this.decisionMap.GetEnemyNationToAttack(this.alliance,null);
				if (targetNation != null){
					if (targetNation.Alliance == e.AttackedAlliance){
						Order order = new Order(Order.OrderType.CounterStrike, Order.OrderPrio.High);
						order.FocusOn = e.AttackedAlliance;
						this.general.SetOrder(order);
						this.general.Act();
					}
				}else{
					if (GameModel.Random.NextDouble() < 0.5){
						// counter-cunterstrike or piss on third party?
						Order order = new Order(Order.OrderType.CounterStrike, Order.OrderPrio.High);
						// The focus draws are chained: about 1/3 pick the attacker, then 2/3 of
						// the remaining 2/3 (about 0.44) pick the victim, and the last 0.22 or so
						// pick a fresh target, leaving FocusOn unset if none is found.
						if (GameModel.Random.NextDouble() < 0.333333f){
							order.FocusOn = e.AttackingAlliance;
						}else if (GameModel.Random.NextDouble() < 0.66666f){
							order.FocusOn = e.AttackedAlliance;
						}else{
							NationModel target = this.decisionMap.GetEnemyNationToAttack(this.alliance,null);
							if (target != null){
								order.FocusOn = target.Alliance;
							}
						}
						this.general.SetOrder(order);
						this.general.Act();
					}
				}
					
			}
		}
	}
	
	/// <summary>
	/// Returns to the opening mode and clears both latches; subordinates, settings and orders are
	/// left as they are.
	/// </summary>
	public	void Reset(){
		this._commandMode = CommandMode.StandByAtBeginning;
		this.isWorldLeader = false;
		this.wasBig = false;
	}

	#endregion

	#region order chain
	/// <summary>
	/// Each subordinate receives this instance; Load builds them the same way before copying saved
	/// state into them.
	/// </summary>
	private void BuildOrderChain(){
		// instantiate ministers and general
		this.defenseMinister = new DefenseMinister( this );
		this.general = new General( this );
		this.interiorMinister = new InteriorMinister( this );
		this.researchMinister = new ResearchMinister( this );
	}
	
	private void DestroyOrderChain(){
		this.defenseMinister.TearDown();
		this.general.TearDown();
		this.interiorMinister.TearDown();
		this.researchMinister.TearDown();
	}
	#endregion
	
	#region command mode choice and orders
	
	// daily(tm) act method of subcommandante AI
	// modifies the internal state, chooses command modes, goals and ways to reach them
	public void Act(){
		// command mode brain
		CheckModeChange();
		
		// dispatch ai action to reach current command mode
		switch(this._commandMode){
		// CheckModeChange runs first, so a mode switch made this turn already decides which
		// behaviour acts.
		case CommandMode.StandByAtBeginning:
			ActStandByAtBeginning();
			break;
		case CommandMode.TowardsTrueEnding:	
			ActTowardsTrueEnding();
			break;
		case CommandMode.Standard:	
			ActStandard();
			break;
		case CommandMode.TitForTat:
			ActTitForTat();	
			break;
		case CommandMode.Crazy:	
			ActCrazy();
			break;
		case CommandMode.Surrender:
			ActSurrender();
			break;
		}
		// Recalculate runs after every behaviour, including after ActCrazy has overwritten the
		// current settings.
		this._aiSettings.Recalculate();
	}

	
	/// <summary>
	/// Opening behaviour: 40% idle, 30% research, 30% expansion, chosen by subtracting each band
	/// from one roll. Example: a die of 0.85 is not below 0.4 and becomes 0.45, is not below 0.3
	/// and becomes 0.15, which is below 0.3, so the interior minister expands.
	/// </summary>
	private void ActStandByAtBeginning(){
		double die = GameModel.Random.NextDouble();
		if (die < 0.4f){
			return;
		}else{
			die -= 0.4f;
		}
		if (die < 0.3f){
			researchMinister.SetOrder(new Order(Order.OrderType.Research,Order.OrderPrio.Default));
			researchMinister.Act();
			return;
		}else{
			die -= 0.3f;
		}
		if (die < 0.3f){
			interiorMinister.SetOrder(new Order(Order.OrderType.Expand,Order.OrderPrio.Default));
			interiorMinister.Act();
			return;
		}
		
	}
	
	
	/// <summary>
	/// Disarms when the player's alliance has no rockets, or when this alliance holds more rockets
	/// per nation than the player's. Example: 12 rockets over 4 nations is 3 per nation against 10
	/// over 5, which is 2, so this alliance disarms; at equal ratios it does nothing.
	/// </summary>
	private void ActTowardsTrueEnding(){
		DecisionMapEntry playerAllianceDME = this.game.GetPlayerAlliance().DME;
		bool	doDisarm = false;
		
		if (playerAllianceDME.NumRocketsTotal == 0){
			doDisarm = true;
		}else{
			// player alliance have got rockets
			float dmeRatio = this.DME.NumRocketsTotal / (float)this.DME.NumNations;
			float playerRatio = playerAllianceDME.NumRocketsTotal / (float)playerAllianceDME.NumNations;
			
			Debug.Log(dmeRatio + " > " + playerRatio);
			// am i greater than the PA
			if (dmeRatio > playerRatio){
				// me doing disarmament
				doDisarm =true;
			}
		}
		Debug.Log(this.alliance.Name + " -> disarm");
		if(doDisarm){
			defenseMinister.SetOrder(new Order(Order.OrderType.Disarm,Order.OrderPrio.Default));
			defenseMinister.Act();
		}
	}

	/// <summary>
	/// A spontaneous first strike replaces the whole turn. Otherwise one roll walks the normalized
	/// weights in the order attack, arm, expansion, research, disarm, subtracting each band it
	/// passes. Example: attack 0.2 and arm 0.3 with a die of 0.35 leave 0.15 after attack, which
	/// falls inside arm. A die still left after all five bands issues no order.
	/// </summary>
	private void ActStandard(){
		if (this.DecideOnSpontaneousFirstStrike()){
			return;
		}
		
		
		double	die = GameModel.Random.NextDouble();
		if (die < this._aiSettings.AttackNormalized){
			general.SetOrder(new Order(Order.OrderType.Attack,Order.OrderPrio.Default));
			this.general.Act();
			return;
		}else{
			die -= this._aiSettings.AttackNormalized;
		}
	
		if (die < this._aiSettings.ArmNormalized){
			defenseMinister.SetOrder(new Order(Order.OrderType.Arm,Order.OrderPrio.Default));
			this.defenseMinister.Act();
			return;
		}else{
			die -= this._aiSettings.ArmNormalized;
		}

		if (die < this._aiSettings.ExpansionNormalized){
			interiorMinister.SetOrder(new Order(Order.OrderType.Expand,Order.OrderPrio.Default));
			this.interiorMinister.Act();
			return;
		}else{
			die -= this._aiSettings.ExpansionNormalized;
		}

		if (die < this._aiSettings.ResearchNormalized){
			researchMinister.SetOrder(new Order(Order.OrderType.Research,Order.OrderPrio.Default));
			this.researchMinister.Act();
			return;
		}else{
			die -= this._aiSettings.ResearchNormalized;
		}

		if (die < this._aiSettings.DisarmNormalized){
			defenseMinister.SetOrder(new Order(Order.OrderType.Disarm,Order.OrderPrio.Default));
			this.defenseMinister.Act();
			return;
		}else{
			die -= this._aiSettings.DisarmNormalized;
		}
	}
	
	
	/// <summary>
	/// A spontaneous first strike here also drops back to Standard. With a positive accumulated
	/// stack the general attacks at high priority, about two times in three the most evil alliance
	/// and otherwise a random one; with no stack or no entry the mode switches to Standard and that
	/// behaviour runs at once.
	/// </summary>
	private void ActTitForTat(){
		if (this.DecideOnSpontaneousFirstStrike()){
			this._commandMode = CommandMode.Standard;
			return;
		}
		
		TitForTat me = decisionMap.GetTitForTatEntries(this.alliance);
		if (me != null){
			// my dme is nearly as evil as its get-> attack a random alliance
			if (me.CummulatedStack > 0){
				Order order = new Order(Order.OrderType.Attack,Order.OrderPrio.High);
				if (GameModel.Random.NextDouble() < 0.6666f) order.FocusOn = me.GetMostEvilAlliance();
				else order.FocusOn = me.GetRandomAlliance();
				general.SetOrder( order);
				general.Act();
			}else{
				// doing standart
				this._commandMode = CommandMode.Standard;
				this.ActStandard();
			}
		}else{
			// i have no argument who is evil yet, doing standard
			this._commandMode = CommandMode.Standard;
			this.ActStandard();
		}
	}
	
	
	/// <summary>
	/// CheckModeChange never leaves Crazy. Each turn either orders a first strike with the fixed
	/// crazy probability, or draws fresh values in [0,1) for all five current settings and runs the
	/// Standard behaviour with them.
	/// </summary>
	private void ActCrazy(){
		if (GameModel.Random.NextDouble() < AISettings.AI_CRAZY_PROBABILITY_FIRSTSTRIKE){
			general.SetOrder(new Order(Order.OrderType.FirstStrike, Order.OrderPrio.High));
			general.Act();

		}else{
			// crazy settings
			this._aiSettings.ArmCurrent = (float)GameModel.Random.NextDouble();
			this._aiSettings.AttackCurrent = (float)GameModel.Random.NextDouble();
			this._aiSettings.DisarmCurrent = (float)GameModel.Random.NextDouble();
			this._aiSettings.ExpansionCurrent = (float)GameModel.Random.NextDouble();
			this._aiSettings.ResearchCurrent = (float)GameModel.Random.NextDouble();
			this._aiSettings.Recalculate();
			this.ActStandard();	
		}
	}
	
	void ActSurrender(){
		this.SurrenderNow();
	}
	
	#endregion
	
	
	#region command mode change brain and append-game-driven action
	
	/// <summary>
	/// Only Standard and TitForTat can change mode here. Surrender is checked before Crazy, so an
	/// alliance that qualifies for both surrenders; in Standard the Tit-for-Tat check runs only if
	/// neither fired.
	/// </summary>
	private void CheckModeChange(){
		switch(this._commandMode){
		case CommandMode.StandByAtBeginning:
			break;
		case CommandMode.TowardsTrueEnding:
			break;
		case CommandMode.Standard:
			if (!this.CheckForSurrender()){
				if(!this.CheckForCrazy()){
					this.CheckEnterTFT();
				}
			}
			break;
		case CommandMode.TitForTat:
			if(!this.CheckForSurrender()){
				this.CheckForCrazy();
			}
			break;
		case CommandMode.Crazy:
			break;
		case CommandMode.Surrender:
			break;
		}
	}

	private bool CheckEnterTFT(){
		return false;
	}
	
	/// <summary>
	/// Two-step latch on the nation count scaled by 112 over the number of alliances: the count
	/// must first exceed the upper trigger to mark this alliance as world leader, and only on a
	/// later call can a drop below the lower trigger switch the mode to Crazy.
	/// </summary>
	private bool CheckForCrazy(){
		float nationsInfluenceFactor = (112f/this.game.GetAlliancesList().Count);
		
		if (!this.isWorldLeader){
			// The count is divided by a float, so 57 nations over a factor of 28 give about 2.04,
			// which counts as above 2.
			if(this.DME.Alliance.Nations.Count / nationsInfluenceFactor > AISettings.CRAZY_UPPER_TRIGGER){
				this.isWorldLeader=true;
			}
		}else{
			if(this.DME.Alliance.Nations.Count / nationsInfluenceFactor < AISettings.CRAZY_LOWER_TRIGGER){
				this._commandMode = CommandMode.Crazy;
						return true;
				}
		}
		return false;
	}
	
	/// <summary>
	/// Same latch pattern with fixed counts: reaching 7 nations marks the alliance as having been
	/// big, and a later drop to 2 or fewer switches to Surrender. Example: a peak of 8 and then 2
	/// nations surrenders; an alliance that never held 7 never surrenders here.
	/// </summary>
	private bool CheckForSurrender(){
		if (!this.wasBig){
			if (this.DME.Alliance.Nations.Count >= 7){
				this.wasBig = true;
			}
		}else{
			if (this.DME.Alliance.Nations.Count <= 2){
				this._commandMode = CommandMode.Surrender;
				return true;
			}
		}
		return false;
	}
	
	#endregion
	
	#region command action API
	
	private void RequestDefence(){
		this.general.SetOrder(new Order(Order.OrderType.Defend,Order.OrderPrio.High));
		general.Act();
	}
	
	/// <summary>
	/// Puts the threatened nation and the incoming weapon on the order, so the general acts against
	/// that weapon.
	/// </summary>
	private void RequestAutoDefence(NationModel nation, Weapon weapon){
		Order autoDefendOrder = new Order(Order.OrderType.AutoDefend, Order.OrderPrio.High);
		autoDefendOrder.nationInNeed = nation;
		autoDefendOrder.attackingWeapon = weapon;
		
		this.general.SetOrder(autoDefendOrder);
		general.Act();
	}
	
	/// <summary>
	/// Issues one launch request per rocket from each active nation of this alliance that can reach
	/// the hitpoint, each aimed at a randomly scattered point near it. The alert, the report to the
	/// victim and the bandwagon event follow only when requests were made.
	/// </summary>
	public void RequestFirstStrike(Vector3 hitpoint, NationModel epicenter, bool isCounterStrike=false){
		LookUpTextureColor lootUpTextureColor = Component.FindObjectOfType<LookUpTextureColor>();
		
		int numLaunchRequests =0;
		
		
		foreach(NationModel currentPossibleLauncher in DME.Alliance.Nations){
			if(currentPossibleLauncher.CheckAttackPossibility(hitpoint) && currentPossibleLauncher.CurrentState == NationState.States.active){
				// The rocket count is read once before the loop, so each rocket held at that
				// moment gets one request.
				int availableRockets = currentPossibleLauncher.Arsenal.TotalRockets;
				for (int i=0; i<availableRockets; i++){
					// find a good location in 10x10 unit radius
					GameObject firstStrikeBall = new GameObject();
					firstStrikeBall.name = "firststrikeball";
					firstStrikeBall.transform.position = hitpoint;	
					firstStrikeBall.transform.LookAt(Vector3.zero);
					// A temporary object at the hitpoint faces the world origin and is shifted
					// along its own x and y by 15·r − 10 with r in [0,1), giving offsets from −10
					// up to just under 5; facing the origin again yields the scattered aim point.
					firstStrikeBall.transform.Translate(15f * (float)GameModel.Random.NextDouble() - 10, 15f * (float)GameModel.Random.NextDouble() -10, 0);
					firstStrikeBall.transform.LookAt(Vector3.zero);
					Vector3 improvedHitpoint = firstStrikeBall.transform.position; 
					// Stepping one unit back along local z, away from the origin, gives the point
					// where the colour lookup finds the nation the rocket is credited to; when it
					// finds none, the epicenter is used.
					firstStrikeBall.transform.Translate(new Vector3(0,0,-1));
					
					NationModel sourceNation = lootUpTextureColor.MakeRocketColorCast(firstStrikeBall.transform.position);
					
					if (sourceNation == null)
					{
						sourceNation = epicenter;
					}
					
					// Human alliances pass no requester.
					currentPossibleLauncher.RequestRocketLaunch(this.alliance.IsHuman ? null : this , improvedHitpoint,sourceNation );
					numLaunchRequests++;
					
					// Unity's Destroy removes the helper at the end of the frame, so each
					// iteration builds a fresh one.
					UnityEngine.Object.Destroy(firstStrikeBall);
				}
			}
		}
		if (this.alliance.IsHuman){
			DME.RecalculateRealtimeRocketArsenalOnFirstStrikePlayer(numLaunchRequests);
		}
		// The alert is raised only for more than one request, and only if something has subscribed
		// to MenuSwitcherRelayEvent.
		if (numLaunchRequests > 1){
			if (MenuSwitcherRelayEvent != null){
				MenuSwitcherRelayArgs sendAlert = new MenuSwitcherRelayArgs();
				sendAlert.Type = MenuSwitcherRelayArgs.RelayTypes.RequestAlert;
				string allianceName = this.alliance.LocName;
				sendAlert.Alert = new FirstStrikeAlert(allianceName);
				this.MenuSwitcherRelayEvent(this,sendAlert);
				
			}
		}
		// Counter-strikes skip both the victim report and the bandwagon event, so answering a
		// strike does not itself count as a new first strike. AttackedAlliance is null when the
		// epicenter belongs to no alliance.
		if(epicenter != null){
			if (numLaunchRequests>0){
				if (epicenter.Alliance != null){
					if (!isCounterStrike){
						epicenter.Alliance.ReportFirstStrikeFrom(this.alliance);
					}
				}
				if (!isCounterStrike){
					if (JumpOnFirstStrikeBandwagonEvent != null){
						JumpOnFirstStrikeBandwagonArgs e = new JumpOnFirstStrikeBandwagonArgs();
						e.AttackingAlliance = this.alliance;
						e.AttackedAlliance = epicenter.Alliance;
						JumpOnFirstStrikeBandwagonEvent(this, e);
					}
				}
			
				
			}	
		}
	}
	
	/// <summary>
	/// Both overloads aim at the nation's own position; only the counter-strike form sets
	/// isCounterStrike.
	/// </summary>
	public void RequestFirstStrike(NationModel epicenter){
		this.RequestFirstStrike(epicenter.Position,epicenter);
	}
	public void RequestCounterStrike(NationModel epicenter){
		this.RequestFirstStrike(epicenter.Position,epicenter, true);
	}
	/// <summary>
	/// Super-weapon requests go to the scene's SuperWeaponBaseBuilder, looked up in Init or Load.
	/// </summary>
	public void RequestSuperWeapon(SuperWeaponTypes swType, Vector3[] hitpoints, NationModel epicenter, AllianceModel alliance){
		this.superWeaponBaseBuilder.RequestSuperWeapon(swType, hitpoints, epicenter, alliance);
	}
	
	public void RequestSuperWeapon(SuperWeaponTypes swType, Vector3 hitpoint, NationModel epicenter, AllianceModel alliance){
		this.superWeaponBaseBuilder.RequestSuperWeapon(swType, hitpoint, epicenter, alliance);
	}
	
	public void RequestDefensiveSuperWeapon(SuperWeaponTypes swType, AllianceModel alliance){
		this.superWeaponBaseBuilder.RequestDefensiveSuperWeapon(swType, alliance);
	}
	
	
	
	
	/// <summary>
	/// Checks for a defensive super weapon first, then records the attacker and orders a
	/// high-priority counter-strike.
	/// </summary>
	public void ReportFirstStrikeFrom(AllianceModel attackingAlliance){
		general.CheckForDefensiveSuperWeapon();
		this.firstStrikeAttackingAlliance = attackingAlliance;
		this.general.SetOrder(new Order(Order.OrderType.CounterStrike, Order.OrderPrio.High));
		general.Act();

	}
	
	/// <summary>
	/// Handles a warning about an incoming weapon in four steps: a one-time tutorial for the
	/// player, forwarding the warning if that tech is researched, automatic defence, and NAP
	/// reporting.
	/// </summary>
	public void ReportAttackWarning(NationModel targetNation, Weapon weapon){
		if(!tutorialisdone){
			if (this.alliance.IsHuman){
				Tutorial.Instance.ShowTutorial(new int[2]{8,9}, true);
				tutorialisdone=true;
			}else{
				tutorialisdone = true;
			}
		}
		if (this.techTree.AttackWarningsEnabled){
			targetNation.ReceiveAttackWarning(weapon);
		}
		// Both sides auto-defend only with auto-defense researched, an active target nation and at
		// least one cruise weapon there; the player goes through PlayerAutoDefend and an AI
		// through an AutoDefend order, and otherwise an AI has a 10% chance to order a general
		// defence.
		if (this.alliance.IsHuman){ // Player Alliance, no automatic counter strikes
			if ( techTree.AutoDefenseEnabled && targetNation.CurrentState == NationState.States.active && targetNation.Arsenal.NumWeaponsOfType(Weapon.WeaponType.Cruise)>0){
				general.PlayerAutoDefend(targetNation, weapon);
			}
		}else{ // AI Alliance, automatic counter strikes
			if(weapon.IsAirCraft){
				Debug.LogWarning("Defense Warning for Aircraft");
			}
			if ( techTree.AutoDefenseEnabled && targetNation.CurrentState == NationState.States.active && targetNation.Arsenal.NumWeaponsOfType(Weapon.WeaponType.Cruise)>0){
				this.RequestAutoDefence(targetNation,weapon);
			}else if (GameModel.Random.NextDouble() < 0.1f){
				this.RequestDefence();
			}
		}
		// An attack while a NAP request is pending is reported separately from one breaking an
		// existing NAP, for the player's alliance as for the computer's.
		if (this.alliance.IsNAPBlocked){
			NAPManager2.Instance.ReportAttackDuringNAPRequest(this.alliance);
		}else{
			if(NAPManager2.Instance.AreInNAP(this.alliance, weapon.alliance)){
				NAPManager2.Instance.ReportAttackInsideNAP(this.alliance, weapon);
			}
		}
	}
	
	#endregion
	
	#region
	
	/// <summary>
	/// Returns true only when the strike order was actually given, which tells ActStandard and
	/// ActTitForTat to skip the rest of their turn; too few rockets make it return false even after
	/// a successful roll.
	/// </summary>
	private bool DecideOnSpontaneousFirstStrike(){
		// single entry action frequency implementation
		if (GameModel.Random.NextDouble() < AISettings.AI_STANDARD_FIRST_STRIKE_PROBABILITY){
			// at least five rockets?
			if (this.DME.NumRocketsTotal >= AISettings.AI_STANDARD_FIRST_STRIKE_MIN_ROCKET_COUNT){
				general.SetOrder(new Order(Order.OrderType.FirstStrike, Order.OrderPrio.High));
				general.Act();
				return true;
			}else{
				// can't strike. do nothing
				return false;
			}
		}else{
			// do nothing
			return false;
		}
	}
	
	private void SurrenderNow(){
		this.alliance.Surrender();
	}
	
	public CommandMode GetCommandMode(){
		return this._commandMode;
	}
	
	/// <summary>
	/// Maps a five-element vector in the order arm, attack, expansion, research, disarm onto the
	/// need settings and recalculates; a shorter array throws IndexOutOfRangeException.
	/// </summary>
	public void SetParameters(double[] posx)
    {
		this._aiSettings.ArmNeed = (float)posx[0];
		this._aiSettings.AttackNeed = (float)posx[1];
		this._aiSettings.ExpansionNeed = (float)posx[2];
		this._aiSettings.ResearchNeed = (float)posx[3];
		this._aiSettings.DisarmNeed = (float)posx[4];
		this._aiSettings.Recalculate();
    }
	#endregion

	#region save load
	/// <summary>
	/// Builds and returns a new instance rather than filling this one. Alliance, maps, tech tree
	/// and event handlers are not restored here, and ReInit sets them. Subordinates are created
	/// around the new instance first, then take on the saved state through CopyFrom.
	/// </summary>
	public System.Object Load(SerializationInfo info)
	{
		Subcommandante me = new Subcommandante();
		
		me.index = (int) info.GetValue("index", typeof(int));
		me._commandMode = (CommandMode) info.GetValue("_commandMode", typeof(CommandMode));
		me._aiSettings = (AISettings) info.GetValue("_aiSettings", typeof(AISettings));
		me._dme = (DecisionMapEntry) info.GetValue("_dme", typeof(DecisionMapEntry));
		me._TMPisAttacking = (string) info.GetValue("_TMPisAttacking", typeof(string));
		me.firstStrikeAttackingAlliance = SaveLoadUtil.GetAllianceByName(info, "firstStrikeAttackingAllianceName");
		me.isWorldLeader = (bool) info.GetValue("isWorldLeader", typeof(bool));
		me.wasBig = (bool) info.GetValue("wasBig", typeof(bool));
		me.tutorialisdone = (bool) info.GetValue("tutorialisdone", typeof(bool));
		
		// orders
		me.orderQueue = 	(OrderQueue) 	info.GetValue("orderQueue", typeof(OrderQueue));
		me.currentOrder = 	(Order) 		info.GetValue("currentOrder", typeof(Order));

		
		// AI ONLY
		me.superWeaponBaseBuilder = GameObject.Find("SuperWeaponBaseBuilder").GetComponent<SuperWeaponBaseBuilder>();
		// order chain
		me.general = new General( me );
		me.general.CopyFrom((General) info.GetValue("general", typeof(General)));
		me.defenseMinister = new DefenseMinister( me );
		me.defenseMinister.CopyFrom((DefenseMinister) info.GetValue("defenseMinister", typeof(DefenseMinister)));
		me.interiorMinister = new InteriorMinister( me );
		me.interiorMinister.CopyFrom((InteriorMinister) info.GetValue("interiorMinister", typeof(InteriorMinister)));
		me.researchMinister = new ResearchMinister( me );
		me.researchMinister.CopyFrom((ResearchMinister) info.GetValue("researchMinister", typeof(ResearchMinister)));
		
		return me;
	}
	
	/// <summary>
	/// Keys must match those Load reads; the attacking alliance is stored by name, not by
	/// reference.
	/// </summary>
	public void Save(SerializationInfo info)
	{
		info.AddValue("index", 					this.index);
		info.AddValue("_commandMode", 			this._commandMode);
		info.AddValue("defenseMinister", 		this.defenseMinister);
		info.AddValue("interiorMinister", 		this.interiorMinister);
		info.AddValue("researchMinister", 		this.researchMinister);
		info.AddValue("general", 				this.general);
		info.AddValue("_TMPisAttacking", 		this._TMPisAttacking);
		SaveLoadUtil.WriteAllianceName(this.firstStrikeAttackingAlliance, info, 	"firstStrikeAttackingAllianceName");
		info.AddValue("isWorldLeader", 			this.isWorldLeader);
		info.AddValue("wasBig", 				this.wasBig);
		info.AddValue("tutorialisdone", 		this.tutorialisdone);
		
		//orders
		info.AddValue("orderQueue", 			this.orderQueue);
		info.AddValue("currentOrder", 			this.currentOrder);
		
		// AI
		info.AddValue("_aiSettings", this._aiSettings);
        info.AddValue("_dme",        this._dme);
		
	}
	#endregion
	/// <summary>
	/// NONE or any other value returns null, and the general cannot be obtained this way.
	/// </summary>
	public Agent getMinister(Ministers minister){
		switch(minister){
			case Ministers.DEFENSE: return this.defenseMinister;
			case Ministers.INTERIOR: return this.interiorMinister;
			case Ministers.RESEARCH: return this.researchMinister;
			default: return null;
		}
	}
	
	public string IsAttacking{
		get{
			return this._TMPisAttacking;	
		}
		set{
			this._TMPisAttacking = value;
		}
	}

}
}
