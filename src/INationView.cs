/*
 * Contract for the scene object of one nation. It gives access to the nation's transform, rocket
 * base, model and graphics manager, and it carries out agent orders: building, disarming,
 * expanding, researching, waiting and launching. Most timed orders come in pairs, one form of
 * which adds a startWith value. It also drives visual effects such as rings, outlines, weapon bars
 * and silo burns, and it exposes reset and several coroutine-killer methods.
 */
using System.Collections.Generic;
using UnityEngine;


public interface INationView {

    Transform GetGameObjectTransform ();

    RocketBase GetRocketBase ();

    Models.UsedAlliances.AllianceName GetLegacyAllianceName ();

    List<NationView> GetLegacyNeighborViews ();

    int[] GetLegacyNumOfWeapons ();

    IGraphicsManager GetGraphicsManager ();

    void DeactivateProgressBar ();

    void ShowWeaponBar ();

    void UpdateWeaponBar ();
    
    void BuildRocket (AI.Agent agent, Weapon.WeaponType weaponType);

    void BuildRocket (AI.Agent agent, Weapon.WeaponType weaponType, float startWith);

    void DisarmRocket (AI.Agent agent, Weapon.WeaponType weaponType);

    void DisarmRocket (AI.Agent agent, Weapon.WeaponType weaponType, float startWith);

    void ExpandTo (AI.Agent agent, Models.NationModel targetNation);

    void ExpandTo (AI.Agent agent, Models.NationModel targetNation, float startWith);

    void Research (AI.Agent agent, AI.TechTree.Branches branch);

    void Research (AI.Agent agent, AI.TechTree.Branches branch, float startWith);

    /// <summary>
    /// Returns a bool, so a launch request can be refused; it names the firing and target nations,
    /// the weapon type and whether the rocket is upgraded.
    /// </summary>
    bool RequestRocketLaunch (Vector3 target, bool upgrade, Weapon.WeaponType type, Models.NationModel firingNation, Models.NationModel targetNation);

    void WaitAfterLaunch (AI.Agent agent, float waitTime);

    void WaitAfterLaunch (AI.Agent agent, float waitTime, float startWith);

    void CobaltHit ();

    /// <summary>
    /// Takes the current burn count, a reach and the nation view the burn came from; isLast
    /// defaults to false.
    /// </summary>
    void StartSiloBurn (int currentBurnCount, int reach, INationView origin, bool isLast = false);

    void SetOutline (bool enabled);

    void DisplayRings (bool regularattack);

    void DestroyRings ();

    void DisplayTridentRings (int index);

    void DestroyTridentRings ();

    void DestroyExpander ();

    void DestroyBurner ();

    void StartCoroutineKiller ();

    void StartCobaltCoroutineKiller ();

    void HideBarAndProgress ();

    void ReceiveAttackWarning ();

    void Reset ();

    Models.NationModel GetModel();

    void PropperCoroutineKiller ();
}
