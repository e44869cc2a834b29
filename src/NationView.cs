/*
 * Links one nation's scene object to its NationModel and runs the model's timed actions as Unity
 * coroutines: building, disarming, expanding, researching, post-launch cooldown, cobalt recovery
 * and silo burning. The build, disarm, expand, research and cooldown starters store an agent and a
 * start offset in the shared waiting field, refresh the bars, and start a loop that adds
 * Time.deltaTime each frame, reports progress, and on completion calls back into the model and
 * clears the agent. CoroutineKiller and CobaltCoroutineKiller raise a flag for a short window, so
 * running loops take their cancel path and tell their agent the act failed. Renderers, the burn
 * highlight, the outline and the range rings follow the model through its MaterialChanged event.
 */
using UnityEngine;
using System.Collections;
using AI;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;

public class NationView : GameStatusListenerMonoBehaviour, INationView, IObserver
{
    /// <summary>
    /// Null until SetUpModel creates it on the first OnEnable. Reset drops it and builds a new
    /// instance.
    /// </summary>
    private NationModel model = null;

    public Progressbar buildprogress;
    /// <summary>
    /// Latest ring instance from DisplayRings or DisplayTridentRings. DestroyRings and
    /// DestroyTridentRings remove it.
    /// </summary>
    GameObject currentRing;
    public GameObject warningparticle;
    public GameObject expander;
    public GameObject burner;
    /// <summary>
    /// Created only when the player's weapon display is unlocked. DestroyExpander uses Unity's
    /// object test, so calling it when none exists does nothing.
    /// </summary>
    public GameObject currentExpander; // expander is currently on the way
    public GameObject currentBurner; // burner is currently on the way
    private Renderer nationRenderer;
    private Renderer highlightRenderer;
    private Renderer outlineRenderer;

    private RocketBase _rocketBase;
    // neighborNations will at some point be deprecated since Neighbors are now handeld on the model for MP compatiblility
    // this will still be here for savefile backwards compatiblity (since we can not get the members from the NationModel to a savefile due to cyclic references)
    public NationView[] legacyNeighborNations; //transform/nation is the gameobject of this nation
    public NationView[] legacySeabridgeNations; // /!\ is only used for savefile backwards compatiblity. /!\not to be used anywhere else
    // numWeaponsOfType will at some point be deprecated since we now store weapons in each Nation's NationArsenal
    // this will still be here for savefile backwards compatiblity (since we can not get the members from the NationModel to a savefile due to cyclic references)
    public int[] legacyNumWeaponsOfType = new int[3];
    /// <summary>
    /// Set back to NOTSET when a burn destroys this nation.
    /// </summary>
    public UsedAlliances.AllianceName legacyAllianceName = UsedAlliances.AllianceName.NOTSET;
    /// <summary>
    /// Raised for a short window by CoroutineKiller. The build, disarm, expand, research, cooldown
    /// and cobalt loops check it every frame and cancel while it is set.
    /// </summary>
    private bool coroutineexit = false;
    /// <summary>
    /// Raised by CobaltCoroutineKiller, which CobaltHit starts. The cobalt loop itself does not
    /// read it, so it only cancels the other actions. Each starter clears it while SaveLoad is
    /// loading, so a window still open does not cancel a restored action.
    /// </summary>
    private bool cobaltCoroutineExit = false;
    /// <summary>
    /// Copied from model.CurrentState in UpdateMaterials only, so it lags until the next material
    /// update.
    /// </summary>
    public NationState.States myState = NationState.States.idle;


    /// <summary>
    /// One handle per action, so StopCoroutine can target it. A handle returns to null only after a
    /// normal finish; the cancel paths leave it set.
    /// </summary>
    private IEnumerator expandCoroutine;
    private IEnumerator buildCoroutine;
    private IEnumerator disarmCoroutine;
    private IEnumerator researchCoroutine;
    private IEnumerator cooldownCoroutine;
    private IEnumerator cobaltCoroutine;
    private IEnumerator burnCoroutine;

    private Agent expandAgent;
    private Agent burnAgent;
    /// <summary>
    /// Read by CancelExpand to roll the target's state back, and cleared when the expansion ends
    /// either way.
    /// </summary>
    private NationModel expandTargetNation;

    private Agent buildAgent;
    private Agent disarmAgent;
    private Agent researchAgent;
    private Agent cooldownAgent;

    /// <summary>
    /// Elapsed seconds shared by the build, disarm, expand, research and cooldown actions. Each
    /// starter overwrites it, so only the latest of these reports meaningful progress. The
    /// startWith overloads seed it so an action can resume part-way, and Progress exposes it.
    /// </summary>
    private float waiting = 0;
    /// <summary>
    /// Unlike expandTargetNation, this is not cleared at the end, so ExpansionTargetName still
    /// works after the expansion finishes.
    /// </summary>
    private NationModel expansionTarget;
    /// <summary>
    /// Last type passed to BuildRocket or DisarmRocket, exposed through WeaponTypeToBuildOrDisarm.
    /// </summary>
    private Weapon.WeaponType weaponTypeToBuildOrDisarm = Weapon.WeaponType.NONE;
    /// <summary>
    /// Seconds elapsed in the current burn, out of the 20 that BurnToSub waits. Update passes it to
    /// BurnTo to resume after a load.
    /// </summary>
    public float burnWaiting = 0;
    public float currentBurningTimer = 0;
    /// <summary>
    /// Neighbours that Burn picked. They are hit with the next chain step when this nation's burn
    /// timer runs out.
    /// </summary>
    public List<NationModel> nextBurnNations;
    /// <summary>
    /// This nation's step in the burn chain. Neighbours receive it plus one, and siloMaxBurnCount
    /// holds the reach they are compared against.
    /// </summary>
    public int currentSiloBurnCount = 0;
    public int siloMaxBurnCount = 0;
    public NationModel burnTarget = null;
    /// <summary>
    /// One-shot flag. Update clears it and restarts the burns toward nextBurnNations from
    /// burnWaiting.
    /// </summary>
    public bool startBurningAfterLoad = false;

    public NationModel Model
    {
        get { return model; }
    }

    private Color myAllianceColor
    {
        get { return model.myAllianceColor; }
    }


    // Use this for initialization
    void OnEnable()
    {
        // Unity runs Awake before OnEnable, so the child renderers are already cached here. The
        // model is created or re-bound first. The burn highlighter is then found by the name
        // pattern "<object name>_HL" under the shared HighlighterParent, which is a different
        // object from the child of the same name that Awake caches.
        SetUpModel();

        /* ReCreate Highlighter for this Nation*/
        this.myHighlight = HighlightController.Instance.HighlighterParent.transform.FindChild(this.gameObject.name + "_HL").GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Burn visuals draw on this shared highlighter, not on highlightRenderer.
    /// </summary>
    private MeshRenderer myHighlight;
    private Material highlightMat;

    /// <summary>
    /// Starts the burning process
    /// </summary>
    /// <param name="currentBurnCount">current step of the burn chain</param>
    /// <param name="reach">maximum number of burn steps</param>
    /// <param name="origin">nation the burner came from</param>
    /// <param name="isLast"></param>
    public void StartSiloBurn(int currentBurnCount, int reach, INationView origin, bool isLast = false)
    {
        // Reach is stored before any check, so siloMaxBurnCount changes even when nothing burns.
        // For example, step 2 with reach 2 burns, while step 3 with reach 2 only logs and stops.
        this.siloMaxBurnCount = reach;
        if (model.Arsenal.TotalRockets > 0 && currentBurnCount <= reach)
        {
            this.Burn(currentBurnCount, model.Arsenal.TotalRockets, origin, isLast);
        }
        else if (currentBurnCount > reach)
        {
            Debug.Log("Max Burn reached. Stopp burning.");
        }
        else
        {
            Debug.Log(model.NationName + " has no rockets. Will not burn anything.");
        }
    }

    /// <summary>
    /// Tries an exact name match first, then the first view whose name contains the argument, in
    /// GetAllNationViews order. It returns null if neither matches.
    /// </summary>
    public static NationView GetNation(string nationName)
    {
        List<NationView> allnationsview = GameView.GetAllNationViews();
        NationView result;
        result = allnationsview.Where(n => n.model.NationName.Equals(nationName)).FirstOrDefault();
        if (result == null)
        {
            result = allnationsview.Where(n => n.model.NationName.Contains(nationName)).FirstOrDefault();
        }
        return result;
    }

    public Material CapitalMaterial;
    /// <summary>
    /// Turns on the burn highlight, records the chain step, picks up to one neighbour per rocket in
    /// the silo, and starts a burn toward each pick.
    /// </summary>
    private void Burn(int currentBurnCount, int rocketCountInSilo, INationView origin, bool isLast = false)
    {



        /* display burner */

        myHighlight.material = HighlightController.Instance.BurnMaterial;
        // The slice starts at 1.0, and BurnToSub lowers it as the timer runs.
        myHighlight.material.SetFloat("_SliceAmount", 1.0f);
        myHighlight.enabled = true;

        this.currentSiloBurnCount = currentBurnCount;
        Debug.Log(model.NationName + " is being burned.");
        this.model.isBurning = true;
        // Candidates are neighbours that are not idle, destroyed or dirtybomb.
        List<NationModel> tempNeighbors = new List<NationModel>(model.AllNeighborModels.Where(n => !n.CurrentState.Equals(NationState.States.idle) && !n.CurrentState.Equals(NationState.States.destroyed) && !n.CurrentState.Equals(NationState.States.dirtybomb)).ToList());
        this.nextBurnNations = new List<NationModel>();
        List<NationModel> pool = new List<NationModel>(tempNeighbors);
        // Picks stop at the smaller of the rocket count and the candidate count. For example, 2
        // rockets and 5 candidates give 2 picks, and 4 rockets and 1 candidate give 1. A pick can
        // be null when getRandomNation gives up, and the loop below skips it.
        for (int i = 0; i < rocketCountInSilo && i < tempNeighbors.Count; i++)
        {
            NationModel chosenNation = this.getRandomNation(pool, origin.GetModel(), 1);
            pool.Remove(chosenNation);
            this.nextBurnNations.Add(chosenNation);
        }

        /* don't burn us-self */
        if (nextBurnNations.Contains(origin.GetModel()))
        {
            nextBurnNations.Remove(origin.GetModel());
        }
        nextBurnNations.TrimExcess();

        // Each pick goes through BurnTo with no head start, but BurnTo stops any running burn.
        // With several picks, only the last call's coroutine survives and aims the burner. The
        // spread at its end still covers every entry of nextBurnNations.
        foreach (NationModel n in nextBurnNations)
        {
            if (n != null && !n.CurrentState.Equals(NationState.States.destroyed) && !n.CurrentState.Equals(NationState.States.idle) && !n.CurrentState.Equals(NationState.States.dirtybomb))
            {
                BurnTo(n, 0);
            }
        }
    }

    /// <summary>
    /// returns a random nation to burn
    /// </summary>
    /// <param name="pool"></param>
    /// <param name="origin"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    NationModel getRandomNation(List<NationModel> pool, NationModel origin, int count)
    {
        /* it is seldom that a correct neighbor is found */
        if (count >= 10)
        {
            return null;
        }

        count++;
        int randomInd = Models.GameModel.Random.Next(0, pool.Count);
        NationModel chosenNation = null;
        if (pool[randomInd] != null && pool[randomInd] != origin && !pool[randomInd].CurrentState.Equals(NationState.States.destroyed) && !pool[randomInd].CurrentState.Equals(NationState.States.idle) && !pool[randomInd].CurrentState.Equals(NationState.States.dirtybomb))
        {
            chosenNation = pool[randomInd];
            pool.RemoveAt(randomInd);
            return chosenNation;
        }

        return this.getRandomNation(pool, origin, count);
    }

    void Update()
    {
        // The flag is cleared before the loop, so the restart runs only once.
        if (startBurningAfterLoad)
        {
            startBurningAfterLoad = false;
            foreach (NationModel n in nextBurnNations)
            {
                if (n != null && !n.CurrentState.Equals(NationState.States.destroyed) && !n.CurrentState.Equals(NationState.States.idle) && !n.CurrentState.Equals(NationState.States.dirtybomb))
                {
                    BurnTo(n, burnWaiting);
                }
            }
        }
    }

    void OnDisable()
    {
        // This undoes SetUpModel: the model forgets this view and stops calling UpdateMaterials.
        model.SetView(null);
        model.MaterialChanged -= this.UpdateMaterials;
    }

    /// <summary>
    /// An existing model is kept, for example across disable and enable. The MaterialChanged
    /// subscription is matched by the unsubscribe in OnDisable and Reset, so repeated enables do
    /// not add duplicate handlers.
    /// </summary>
    private void SetUpModel()
    {
        if (model == null)
        {
            model = new NationModel();
        }
        model.SetView(this);
        buildprogress.SetNationModel(model);
        model.MaterialChanged += this.UpdateMaterials;
    }

    void Awake()
    {
        // Every nation object must have children named "Rocketbase", "<name>_NV", "<name>_HL" and
        // "<name>_OL". A missing child makes GetComponent fail on null here.
        _rocketBase = this.transform.Find("Rocketbase").GetComponent<RocketBase>(); //rocketbase should be the child of the nation obejct in all nations: akka slice
        nationRenderer = this.transform.Find(gameObject.name + "_NV").GetComponent<Renderer>();
        highlightRenderer = this.transform.Find(gameObject.name + "_HL").GetComponent<Renderer>();
        outlineRenderer = this.transform.Find(gameObject.name + "_OL").GetComponent<Renderer>();
    }

    void Start()
    {
        SetupGameStatusListener();
    }

    /// <summary>
    /// Coroutines are stopped while the old model is still attached. The handler is unsubscribed
    /// before the model is dropped, so the discarded model no longer calls this view.
    /// </summary>
    public void Reset()
    {
        ResetCoroutineKiller();
        this.HideBarAndProgress();
        model.MaterialChanged -= this.UpdateMaterials;
        model = null;
        SetUpModel();
    }

    /// <summary>
    /// Stops the expand, build, disarm, research, cooldown and cobalt coroutines without their
    /// Cancel methods, so agents get no failure call and the model gets no finish callback. Only
    /// the expander object and the progress bar are tidied. burnCoroutine is left running.
    /// </summary>
    private void ResetCoroutineKiller()
    {
        if (expandCoroutine != null)
        {
            StopCoroutine(expandCoroutine);
            DestroyExpander();
        }
        if (buildCoroutine != null)
        {
            StopCoroutine(buildCoroutine);
        }
        if (disarmCoroutine != null)
        {
            StopCoroutine(disarmCoroutine);
        }
        if (researchCoroutine != null)
        {
            StopCoroutine(researchCoroutine);
        }
        if (cooldownCoroutine != null)
        {
            StopCoroutine(cooldownCoroutine);
            buildprogress.Deactivate();
        }
        if (cobaltCoroutine != null)
        {
            StopCoroutine(cobaltCoroutine);
        }
    }

    /// <summary>
    /// Unlike ResetCoroutineKiller, each stopped action runs its Cancel method, so agents hear of
    /// the failure and the model gets its finish callback. Cobalt and burn coroutines are not
    /// touched. A non-null expandCoroutine needs expandTargetNation set, because CancelExpand reads
    /// it.
    /// </summary>
    public void PropperCoroutineKiller()
    {
        if (expandCoroutine != null)
        {
            Debug.Log("Canceled expand on: " + this.name);
            StopCoroutine(expandCoroutine);
            CancelExpand();
        }
        if (buildCoroutine != null)
        {
            Debug.Log("Canceled build on: " + this.name);
            StopCoroutine(buildCoroutine);
            CancelBuild();
        }
        if (disarmCoroutine != null)
        {
            Debug.Log("Canceled disarm on: " + this.name);
            StopCoroutine(disarmCoroutine);
            CancelDisarm();
        }
        if (researchCoroutine != null)
        {
            Debug.Log("Canceled research on: " + this.name);
            StopCoroutine(researchCoroutine);
            CancelResearch();
        }
        if (cooldownCoroutine != null)
        {
            Debug.Log("Canceled cooldown on: " + this.name);
            StopCoroutine(cooldownCoroutine);
            this.buildprogress.Deactivate();
            CancelCooldown();
        }
    }

    public void ShowWeaponBar()
    {
        this.buildprogress.UpdateWeaponBarVisibility(true);
    }

    public void UpdateWeaponBar()
    {
        this.buildprogress.UpdateWeaponBar();
    }

    /// <summary>
    /// Materials are refreshed at once, since the capital material depends on the stats just set.
    /// </summary>
    public void SetCapitalStats(Transform emblem)
    {
        this.Model.SetCapitalStats(emblem);
        UpdateMaterials();

    }

    public void HideBarAndProgress()
    {
        this.buildprogress.HideBarAndProgress();
    }

    public void BuildRocket(Agent agent, Weapon.WeaponType weaponType)
    {
        this.BuildRocket(agent, weaponType, 0);

    }

    /// <summary>
    /// UpdateProgressBar picks the bar mode from model.CurrentState. The model should already be in
    /// the building state before this call, or the bar shows the wrong mode or is hidden.
    /// </summary>
    public void BuildRocket(Agent agent, Weapon.WeaponType weaponType, float startWith)
    {
        waiting = startWith;
        weaponTypeToBuildOrDisarm = weaponType;
        if (SaveLoad.state == SaveLoad.States.loading)
        {
            cobaltCoroutineExit = false;
        }
        this.UpdateWeaponBar();
        this.UpdateProgressBar();
        try
        {
            buildAgent = agent;
            buildCoroutine = BuildRocketSub(buildAgent, weaponType, this.model.Alliance.GetTechTree());
            StartCoroutine(buildCoroutine);
        }
        catch (Exception ex)
        {
            return;
        }
    }
    private IEnumerator BuildRocketSub(Agent agent, Weapon.WeaponType weaponType, TechTree techTree)
    {
        // The build time is read once, so tech changes during the build do not change it. Progress
        // is waiting / waitingTime: 2.5 s of a 10 s build shows 0.25.
        float waitingTime = techTree.GetTimeToBuildRocket(weaponType);
        while (waiting < waitingTime)
        {
            waiting += Time.deltaTime;
            if (coroutineexit || cobaltCoroutineExit)
            {
                CancelBuild();
                yield break;
            }
            if (model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                buildprogress.Updatepercentage(1f / waitingTime * waiting);
            }
            yield return new WaitForEndOfFrame();
        }
        model.Arsenal.AddWeapon(weaponType);
        // With Dualcruisebuild, a second cruise is added only if room remains after the first. For
        // example, with capacity 5, going from 3 to 4 adds another to reach 5, while going from 4
        // to 5 stops there.
        if (weaponType == Weapon.WeaponType.Cruise)
        {
            if (techTree.Dualcruisebuild)
            {
                if (model.Arsenal.TotalRockets < model.Arsenal.TotalRocketCapacity)
                {
                    model.Arsenal.AddWeapon(weaponType);
                }
            }



        }
        // OnRocketBuilt is also called by CancelBuild, so the model's end-of-build handling runs
        // whether or not a rocket was added.
        model.OnRocketBuilt();
        buildCoroutine = null;
        this.buildAgent = null;
    }

    /// <summary>
    /// Tells the model the build ended and tells the agent its act failed. The arsenal is not
    /// changed.
    /// </summary>
    private void CancelBuild()
    {
        model.OnRocketBuilt();
        if (this.buildAgent != null)
        {
            this.buildAgent.OnCurrentActFailed();
        }
        this.buildAgent = null;
    }

    public void DisarmRocket(Agent agent, Weapon.WeaponType weaponType)
    {
        this.DisarmRocket(agent, weaponType, 0);
    }

    public void DisarmRocket(Agent agent, Weapon.WeaponType weaponType, float startWith)
    {
        waiting = startWith;
        weaponTypeToBuildOrDisarm = weaponType;
        if (SaveLoad.state == SaveLoad.States.loading)
        {
            cobaltCoroutineExit = false;
        }
        this.UpdateWeaponBar();
        this.UpdateProgressBar();
        try
        {
            disarmAgent = agent;
            disarmCoroutine = DisarmRocketSub(disarmAgent, weaponType, this.model.Alliance.GetTechTree());
            StartCoroutine(disarmCoroutine);
        }
        catch (Exception ex)
        {
            return;
        }
    }

    private IEnumerator DisarmRocketSub(Agent agent, Weapon.WeaponType weaponType, TechTree techTree)
    {
        // Disarm time is the same for every weapon type.
        float waitingTime = techTree.TimeToDestroy;
        while (waiting < waitingTime)
        {
            waiting += Time.deltaTime;
            if (coroutineexit || cobaltCoroutineExit)
            {
                CancelDisarm();
                yield break;
            }
            if (model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                buildprogress.Updatepercentage(1f / waitingTime * waiting);
            }
            yield return new WaitForEndOfFrame();
        }
        model.Arsenal.RemoveWeapon(weaponType);
        model.OnRocketDisarmed();
        disarmCoroutine = null;
        this.disarmAgent = null;
    }

    private void CancelDisarm()
    {
        model.OnRocketDisarmed();
        if (this.disarmAgent != null)
        {
            this.disarmAgent.OnCurrentActFailed();
        }
        this.disarmAgent = null;
    }

    public void ExpandTo(Agent agent, NationModel targetNation)
    {
        ExpandTo(agent, targetNation, 0f);
    }

    public void ExpandTo(Agent agent, NationModel targetNation, float startWith)
    {
        waiting = startWith;
        expansionTarget = targetNation;
        if (SaveLoad.state == SaveLoad.States.loading)
        {
            cobaltCoroutineExit = false;
        }
        this.UpdateWeaponBar();
        this.UpdateProgressBar();
        try
        {
            this.expandAgent = agent;
            this.expandTargetNation = targetNation;
            expandCoroutine = ExpandToSub(expandAgent, expandTargetNation, this.model.Alliance.GetTechTree());
            StartCoroutine(expandCoroutine);
        }
        catch (Exception ex)
        {
            return;
        }
    }

    private IEnumerator ExpandToSub(Agent agent, NationModel targetNation, TechTree techTree)
    {
        // Expanding into a destroyed nation takes three times as long. For example, a TimeToAquire
        // of 8 s becomes 24 s.
        float waitingTime = techTree.TimeToAquire;

        if (targetNation.CurrentState == NationState.States.destroyed)
        {
            waitingTime *= 3;
        }
        if (model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
        {
            currentExpander = Instantiate(expander, transform.position, transform.rotation);
            currentExpander.GetComponent<ExpandSetup>().LookToCountry(targetNation.Transform.position);
        }
        while (waiting < waitingTime)
        {
            waiting += Time.deltaTime;
            // The expansion also aborts as soon as the target becomes cobalt.
            if (coroutineexit || cobaltCoroutineExit || targetNation.CurrentState == NationState.States.cobalt)
            {
                CancelExpand();
                yield break;
            }
            if (model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                buildprogress.Updatepercentage(1f / waitingTime * waiting);
            }
            yield return new WaitForEndOfFrame();
        }
        expandCoroutine = null;
        this.DestroyExpander();
        // The target is claimed only if this nation has an alliance and the target is still
        // unowned. Otherwise targetNation is nulled, so OnExpanded reports no gain, just as
        // CancelExpand does.
        if (this.model.Alliance != null && targetNation.Alliance == null)
        {
            this.model.Alliance.AcquireNation(targetNation);
            targetNation.CurrentState = NationState.States.active;
            // Fog is cleared only when no agent drove the expansion, at a point 5 units along the
            // target's up axis.
            if (agent == null)
            {
                WriteFogAlpha.Instance.WriteAnArea(targetNation.Transform.position + targetNation.Transform.up * 5);
            }
        }
        else
        {
            targetNation = null;
        }

        model.OnExpanded(targetNation);
        this.expandTargetNation = null;
        this.expandAgent = null;
    }

    /// <summary>
    /// Rolls the target's state back after an aborted expansion. Health at or below 0 makes it
    /// destroyed unless it is cobalt. Otherwise it becomes idle unless it is cobalt or dirtybomb.
    /// ExpandOnDestroyed then forces destroyed unless it is cobalt. For example, health 50 with
    /// ExpandOnDestroyed goes to idle, then to destroyed.
    /// </summary>
    private void CancelExpand()
    {
        this.model.OnExpanded(null);
        this.DestroyExpander();
        if (this.expandAgent != null)
        {
            this.expandAgent.OnCurrentActFailed();
        }
        if (this.expandTargetNation.NationHealth != null)
        {
            if (this.expandTargetNation.Health <= 0 && this.expandTargetNation.CurrentState != NationState.States.cobalt)
            {
                this.expandTargetNation.CurrentState = NationState.States.destroyed;
            }
            else if (this.expandTargetNation.CurrentState != NationState.States.cobalt && this.expandTargetNation.CurrentState != NationState.States.dirtybomb)
            {
                this.expandTargetNation.CurrentState = NationState.States.idle;
            }

            if (this.expandTargetNation.ExpandOnDestroyed && this.expandTargetNation.CurrentState != NationState.States.cobalt)
            {
                this.expandTargetNation.CurrentState = NationState.States.destroyed;
            }
        }
        this.expandTargetNation = null;
        this.expandAgent = null;
    }

    public void BurnTo(NationModel targetNation, float startWith)
    {
        // Always resets burnWaiting, so a burn replaced by another one starts its timer over from
        // startWith.
        burnWaiting = startWith;
        if (SaveLoad.state == SaveLoad.States.loading)
        {
            cobaltCoroutineExit = false;
        }

        try
        {
            // One burn runs at a time: its timer and its spread are shared by all targets.
            if (burnCoroutine != null) this.StopCoroutine(burnCoroutine);
            burnCoroutine = BurnToSub(targetNation);
            this.StartCoroutine(burnCoroutine);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Could not start burn-routine: " + e.ToString());
            return;
        }
    }

    private IEnumerator BurnToSub(NationModel targetNation)
    {
        model.isBurning = true;
        // The burn always lasts 20 seconds, measured in scaled time.
        float waitingTime = 20;
        // Only one burner object is kept. A previous one is destroyed before the new one is aimed
        // at the target.
        if (this.currentBurner != null)
        {
            GameObject.Destroy(this.currentBurner.gameObject);
        }
        currentBurner = Instantiate(burner, transform.position, transform.rotation);
        currentBurner.GetComponent<BurnSetUp>().LookToCountry(targetNation.Transform.position);
        model.UpdateMaterials();
        this.UpdateMaterials();
        /* display burner */

        myHighlight.material.SetFloat("_SliceAmount", 1.0f);
        myHighlight.enabled = true;


        // This loop advances every frame with yield return null, unlike the other actions'
        // end-of-frame waits. It stops early if the model's isBurning flag is cleared elsewhere.
        while (burnWaiting < waitingTime)
        {
            burnWaiting += Time.deltaTime;

            /* Update Slice-Amount ShaderInput */
            float i = Mathf.InverseLerp(0, waitingTime, burnWaiting);
            // The slice falls from 1 toward 1/3 across the burn. At 10 s, i is 0.5 and the slice
            // is about 0.667. At 20 s, i is 1 and the slice is about 0.333.
            float slice = 1 - (i / 1.5f);
            myHighlight.material.SetFloat("_SliceAmount", slice);

            buildprogress.Updatepercentage(i);
            if (!this.model.isBurning)
            {
                break;
            }
            yield return null;
        }

        /* start burning other nations here */
        foreach (NationModel n in nextBurnNations)
        {
            if (n != null)
            {
                n.SiloBurnerHit(this.currentSiloBurnCount + 1, this.siloMaxBurnCount, this, false);
            }
        }



        GameObject.Destroy(this.currentBurner);
        burnCoroutine = null;

        // The nation is destroyed only if rockets are still left when the timer ends. If it
        // disarmed everything in time, it survives and its highlight is turned off.
        if (model.TotalRockets > 0)
        {
            this.SiloExplosion();

            model.CurrentState = NationState.States.destroyed;
            this.legacyAllianceName = UsedAlliances.AllianceName.NOTSET;
            model.Alliance.LooseNation(this.model);
            // RemoveWeapon is called once for each of the three weapon types before the model's
            // OnBurn callback.
            model.Arsenal.RemoveWeapon(Weapon.WeaponType.Cruise);
            model.Arsenal.RemoveWeapon(Weapon.WeaponType.ICBM);
            model.Arsenal.RemoveWeapon(Weapon.WeaponType.IRBM);
            model.OnBurn(targetNation);
        }
        else
        {
            model.isBurning = false;
            /* Disable highlighting */
            myHighlight.enabled = false;
            Debug.Log("Burning nation " + this.model.NationName + " has managed to debuild everything. Will not be destroyed");

        }
        model.UpdateMaterials();
        this.UpdateMaterials();
        this.burnAgent = null;
    }

    private void SiloExplosion()
    {
        // Reuses the explosion prefab of the NRocket at index 10 of superWeaponPrefabs, spawned at
        // the model's rocket base and parented under that rocket's introrock.
        GameObject IRBMprefab = SuperWeaponBaseBuilder._instance.superWeaponPrefabs[10].GetComponent<NRocket>().explosion;
        GameObject go;
        go = Instantiate(IRBMprefab, this.model.GetRocketBase().transform.position, this.transform.rotation);
        go.transform.parent = SuperWeaponBaseBuilder._instance.superWeaponPrefabs[10].GetComponent<NRocket>().introrock;
    }

    public void Research(Agent agent, TechTree.Branches branch)
    {
        this.Research(agent, branch, 0);
    }

    /// <summary>
    /// A call with two arguments resolves to the overload above, because C# prefers the one without
    /// a default. That overload forwards 0.
    /// </summary>
    public void Research(Agent agent, TechTree.Branches branch, float startWith = 0)
    {
        waiting = startWith;
        if (SaveLoad.state == SaveLoad.States.loading)
        {
            cobaltCoroutineExit = false;
        }
        this.UpdateWeaponBar();
        this.UpdateProgressBar();
        try
        {
            researchAgent = agent;
            researchCoroutine = ResearchSub(researchAgent, branch, this.model.Alliance.GetTechTree());
            StartCoroutine(researchCoroutine);
        }
        catch (Exception ex)
        {
            return;
        }
    }

    private IEnumerator ResearchSub(Agent agent, TechTree.Branches branch, TechTree techTree)
    {
        float waitingTime = techTree.TimeToResearch;
        while (waiting < waitingTime)
        {
            waiting += Time.deltaTime;
            if (coroutineexit || cobaltCoroutineExit)
            {
                CancelResearch();
                yield break;
            }
            if (model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                buildprogress.Updatepercentage(1f / waitingTime * waiting);
            }
            yield return new WaitForEndOfFrame();
        }
        researchCoroutine = null;
        // UpdateResearch runs only on a normal finish. The cancel path still calls OnReseached, so
        // the model leaves the researching state either way.
        techTree.UpdateResearch(branch);
        model.OnReseached();
        researchAgent = null;
    }

    private void CancelResearch()
    {
        model.OnReseached();
        if (researchAgent != null)
        {
            researchAgent.OnCurrentActFailed();
        }
        researchAgent = null;
    }

    /// <summary>
    /// Fires the rocket first, then takes it from the arsenal. Always returns true.
    /// </summary>
    public bool RequestRocketLaunch(Vector3 target, bool upgrade, Weapon.WeaponType type, NationModel firingNation, NationModel targetNation)
    {
        this._rocketBase.FireRocket(target, upgrade, type, firingNation, targetNation);
        model.Arsenal.RemoveWeapon(type);
        return true;
    }

    public void WaitAfterLaunch(Agent agent, float waitTime)
    {
        WaitAfterLaunch(agent, waitTime, 0);
    }

    public void WaitAfterLaunch(Agent agent, float waitTime, float startWith)
    {
        waiting = startWith;
        if (SaveLoad.state == SaveLoad.States.loading)
        {
            cobaltCoroutineExit = false;
        }
        this.UpdateWeaponBar();
        this.UpdateProgressBar();
        try
        {
            cooldownAgent = agent;
            cooldownCoroutine = WaitAfterLaunchSub(cooldownAgent, waitTime, this.model.Alliance.GetTechTree());
            StartCoroutine(cooldownCoroutine);
        }
        catch (Exception ex)
        {
            return;
        }
    }

    /// <summary>
    /// The wait time comes from the caller, not from the tech tree. OnLaunched is called only on a
    /// normal finish. CancelCooldown only hides the bar and informs the agent.
    /// </summary>
    private IEnumerator WaitAfterLaunchSub(Agent agent, float waitingTime, TechTree techTree)
    {
        while (waiting < waitingTime)
        {
            waiting += Time.deltaTime;
            if (coroutineexit || cobaltCoroutineExit)
            {
                CancelCooldown();
                yield break;
            }
            if (model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                buildprogress.Updatepercentage(1f / waitingTime * waiting);
            }
            yield return new WaitForEndOfFrame();
        }
        model.OnLaunched();
        cooldownCoroutine = null;
        cooldownAgent = null;
    }

    private void CancelCooldown()
    {
        this.buildprogress.Deactivate();
        if (this.cooldownAgent != null)
        {
            this.cooldownAgent.OnCurrentActFailed();
        }
        this.cooldownAgent = null;
    }

    /// <summary>
    /// Opens the cobalt window first, which cancels any build, disarm, expand, research or cooldown
    /// loop. A running cobalt timer is then replaced, so each hit restarts the full duration.
    /// </summary>
    public void CobaltHit()
    {
        StartCoroutine(CobaltCoroutineKiller());
        this.UpdateWeaponBar();
        this.UpdateProgressBar();
        if (cobaltCoroutine != null)
        {
            StopCoroutine(cobaltCoroutine);
            cobaltCoroutine = null;
        }
        cobaltCoroutine = CobaltHitSub();
        StartCoroutine(cobaltCoroutine);
    }

    private IEnumerator CobaltHitSub()
    {
        int framecounter = 0;
        float duration = 0;
        // The loop runs for AISettings.COBALT_DURATION seconds of scaled time. Both the normal and
        // the aborted path call OnCobaltHitDone. framecounter only counts frames.
        float totalDuration = AISettings.COBALT_DURATION;
        while (duration < totalDuration)
        {
            duration += Time.deltaTime;
            if (coroutineexit)
            {
                model.OnCobaltHitDone();
                yield break;
            }
            yield return new WaitForEndOfFrame();
            framecounter++;
        }
        model.OnCobaltHitDone();
        cobaltCoroutine = null;
    }

    public void DisplayRings(bool regularattack)
    {
        // The ring set is told which weapon types the arsenal holds and whether the ICBM upgrade
        // applies. !regularattack is passed as the last flag.
        currentRing = Instantiate(GraphicsManager.Instance.AttackRings, GetGameObjectTransform().position, GetGameObjectTransform().rotation);
        ringadjuster ringadjuster = currentRing.GetComponent<ringadjuster>();
        bool hascruise = false;
        if (model.Arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
        {
            hascruise = true;
        }
        bool hasirbm = false;
        if (model.Arsenal.HasWeaponOfType(Weapon.WeaponType.IRBM))
        {
            hasirbm = true;
        }
        bool hasicbm = false;
        if (model.Arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
        {
            hasicbm = true;
        }

        StartCoroutine(ringadjuster.DrawTheLines(hascruise, hasirbm, hasicbm, model.Alliance.GetTechTree().Icbmupgrade, !regularattack));

        // With a cruise missile in stock, enemy rockets and aircraft within 42 units get their
        // intercept target's collider and renderer turned on, so they can be picked as cruise
        // targets.
        if (model.Arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
        {
            GameObject[] rockets = GameObject.FindGameObjectsWithTag("rocket");
            foreach (GameObject r in rockets)
            {
                if ((r.transform.position - this.transform.position).magnitude < 42)
                {
                    NRocket r2 = r.GetComponent<NRocket>();
                    if (r2 && r2.alliance != model.Alliance)
                    {
                        GameObject go = r2.InterceptTargetGO;
                        if (go != null)
                        {
                            go.GetComponent<Collider>().enabled = true;
                            go.GetComponent<Renderer>().enabled = true;
                        }
                        else
                        {
                            Debug.Log("there is a rocket, that has no targetball to enable: " + r.name);
                        }
                    }
                }
            }
            GameObject[] aircrafts = GameObject.FindGameObjectsWithTag("air");
            foreach (GameObject aircraft in aircrafts)
            {
                if ((aircraft.transform.position - this.transform.position).magnitude < 42)
                {
                    Aircraft aircrScript = aircraft.GetComponentInParent<Aircraft>();
                    if (aircrScript)
                    {
                        if (aircrScript.alliance != model.Alliance)
                        {
                            GameObject go = aircrScript.InterceptTargetGO;
                            if (go != null)
                            {
                                go.GetComponent<Collider>().enabled = true;
                                go.GetComponent<Renderer>().enabled = true;
                            }
                            else
                            {

                                Debug.Log("Aircraft '" + aircraft.name + "' has no targetball to enable");
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("Aircraft '" + aircraft.name + "' has no Aircraftscript to disable");
                    }
                }
            }

        }
    }

    public void DisplayTridentRings(int circleIndex)
    {
        currentRing = Instantiate(GraphicsManager.Instance.AttackRings, GetGameObjectTransform().position, GetGameObjectTransform().rotation);
        ringadjuster ringadjuster = currentRing.GetComponent<ringadjuster>();

        ringadjuster.DrawTridentLines(circleIndex);
    }

    public void DestroyRings()
    {
        if (currentRing)
        {
            Destroy(currentRing);
        }

        // Rockets are switched off here without the distance or alliance checks that DisplayRings
        // applies. Aircraft keep both checks.
        GameObject[] rockets = GameObject.FindGameObjectsWithTag("rocket");
        foreach (GameObject r in rockets)
        {
            NRocket r2 = r.GetComponent<NRocket>();
            if (r2)
            {
                GameObject go = r2.InterceptTargetGO;
                if (go != null)
                {
                    go.GetComponent<Collider>().enabled = false;
                    go.GetComponent<Renderer>().enabled = false;
                }
            }
        }
        GameObject[] aircrafts = GameObject.FindGameObjectsWithTag("air");
        foreach (GameObject aircraft in aircrafts)
        {
            if ((aircraft.transform.position - this.transform.position).magnitude < 42)
            {
                Aircraft aircrScript = aircraft.GetComponentInParent<Aircraft>();
                if (aircrScript)
                {
                    if (aircrScript.alliance != model.Alliance)
                    {
                        GameObject go = aircrScript.InterceptTargetGO;
                        if (go != null)
                        {
                            go.GetComponent<Collider>().enabled = false;
                            go.GetComponent<Renderer>().enabled = false;
                        }
                        else
                        {
                            Debug.Log("Aircraft '" + aircraft.name + "' has no targetball to disable");
                        }
                    }

                }
                else
                {
                    Debug.Log("Aircraft '" + aircraft.name + "' has no Aircraftscript to draw interception stuff");
                }
            }
        }
    }

    public void DestroyTridentRings()
    {
        if (currentRing)
        {
            Destroy(currentRing);
        }
    }

    public void DestroyExpander()
    {
        if (currentExpander)
        {
            Destroy(currentExpander);
        }
    }

    public void DestroyBurner()
    {
        if (this.currentBurner != null)
        {
            Destroy(this.currentBurner);
        }
    }

    public void StartCoroutineKiller()
    {
        StartCoroutine(CoroutineKiller());
    }

    public void StartCobaltCoroutineKiller()
    {
        StartCoroutine(CobaltCoroutineKiller());
    }

    public void ReceiveAttackWarning()
    {
        Instantiate(GraphicsManager.Instance.attackWarningParticle, base.transform.position, base.transform.rotation);
    }


    public NationModel GetModel()
    {
        return this.model;
    }


    public RocketBase GetRocketBase()
    {
        return _rocketBase;
    }

    public UsedAlliances.AllianceName GetLegacyAllianceName()
    {
        return legacyAllianceName;
    }

    /// <summary>
    /// Land neighbours come first, then sea-bridge ones. Duplicates are kept.
    /// </summary>
    public List<NationView> GetLegacyNeighborViews()
    {

        List<NationView> neighbors = new List<NationView>();
        foreach (NationView view in legacyNeighborNations)
        {
            neighbors.Add(view);
        }
        foreach (NationView view in legacySeabridgeNations)
        {
            neighbors.Add(view);
        }
        return neighbors;

    }

    public int[] GetLegacyNumOfWeapons()
    {
        // Returns a copy, so callers cannot change the stored counts through it.
        int[] numOfWeapons = new int[this.legacyNumWeaponsOfType.Length];
        this.legacyNumWeaponsOfType.CopyTo(numOfWeapons, 0);
        return numOfWeapons;
    }
    public IEnumerator CoroutineKiller()
    {
        coroutineexit = true;
        // WaitForSeconds uses scaled time, so 0.2 × timeScale scaled seconds is about 0.2 real
        // seconds at any time scale. For example, at timeScale 2 the wait is 0.4 scaled seconds.
        // Loops that do not tick within that window miss the flag.
        yield return new WaitForSeconds(0.2f * Time.timeScale);
        coroutineexit = false;
    }

    private IEnumerator CobaltCoroutineKiller()
    {
        cobaltCoroutineExit = true;
        yield return new WaitForSeconds(0.2f * Time.timeScale);
        cobaltCoroutineExit = false;
    }

    private void UpdateMaterials()
    {
        // The capital material is used only for a living capital whose alliance names this view as
        // its capital. Otherwise the model's nation material is used.
        if (model.IsCapital && model.Health > 0 && model.Alliance != null && model.Alliance.Capital == this)
        {
            nationRenderer.material = CapitalMaterial;
        }
        else
        {
            nationRenderer.material = model.NationMaterial;
        }

        highlightRenderer.material = model.OverlayMaterial;
        highlightRenderer.enabled = model.IsOverlayActive;
        this.myState = model.CurrentState;
    }

    public void SetOutline(bool enabled)
    {
        // The outline material is assigned only when enabling, so disabling works even without an
        // alliance.
        if (enabled)
        {
            outlineRenderer.material = model.Alliance.HighlightingMaterial;
        }
        this.outlineRenderer.enabled = enabled;
    }


    public IGraphicsManager GetGraphicsManager()
    {
        return GraphicsManager.Instance;
    }

    /// <summary>
    /// Maps the model state to a bar mode, and burning overrides every state. For example, building
    /// while burning shows Burning. The bar is set only if the player's weapon display is unlocked.
    /// A null along the alliance or player chain hides the bar.
    /// </summary>
    private void UpdateProgressBar()
    {
        Progressbar.Mode selectMode = Progressbar.Mode.IDLE;

        switch (this.model.CurrentState)
        {
            case NationState.States.building:
                {
                    selectMode = Progressbar.Mode.Build;
                }
                break;

            case NationState.States.disarming:
                {
                    selectMode = Progressbar.Mode.DeBuild;
                }
                break;

            case NationState.States.aquiring:
                {
                    selectMode = Progressbar.Mode.Expand;
                }
                break;

            case NationState.States.researching:
                {
                    selectMode = Progressbar.Mode.Research;
                }
                break;

            case NationState.States.cooldown:
                {
                    selectMode = Progressbar.Mode.Cooldown;
                }
                break; ;

            default:
                {
                    selectMode = Progressbar.Mode.IDLE;
                }
                break;
        }
        // if the state is burning, -Burning will overwrite any other state
        if (model.isBurning)
        {
            selectMode = Progressbar.Mode.Burning;
        }

        try
        {
            if (this.model.Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                if (selectMode != Progressbar.Mode.IDLE)
                {
                    buildprogress.SetToMode(selectMode);
                }
                else
                {
                    this.DeactivateProgressBar();
                }
            }

        }
        catch (NullReferenceException ex)
        {
            this.DeactivateProgressBar();
        }
    }

    /// <summary>
    /// Stopping the game state kills the actions silently, without agent or model callbacks.
    /// </summary>
    public override void HandleGameStateStopped()
    {
        this.ResetCoroutineKiller();
    }


    public void DeactivateProgressBar()
    {
        this.buildprogress.Deactivate();
    }

    public Transform GetGameObjectTransform()
    {
        return this.transform;
    }

    /// <summary>
    /// Elapsed seconds of the current action, not a 0–1 fraction.
    /// </summary>
    public float Progress
    {
        get
        {
            return this.waiting;
        }
    }
    /// <summary>
    /// Needs an expansion to have started at least once. Before that, expansionTarget is null.
    /// </summary>
    public string ExpansionTargetName
    {
        get
        {
            return this.expansionTarget.NationName;
        }
    }

    public Weapon.WeaponType WeaponTypeToBuildOrDisarm
    {
        get
        {
            return this.weaponTypeToBuildOrDisarm;
        }
    }
}
