/*
 * Spawns super weapons for an alliance. Each request first creates an empty "SuperWeaponBase"
 * object at the alliance's emblem, then switches on SuperWeaponTypes. Missiles get a "Rocketpath"
 * holder with an NRocket or TridentRocket prefab aimed from that base, while bombers,
 * infiltrators, satellites, Iron Domes and the arsenal thrower use their own prefabs and launch
 * calls. Rocket holders and Iron Domes are parented under the scene object "Introrocketlauncher",
 * apart from the arsenal thrower's holder, so that object must exist for GameObject.Find to return
 * it.
 */
using UnityEngine;
using Models;

/// <summary>
/// LaunchSuperRocket indexes superWeaponPrefabs by (int)swType, so reordering SuperWeaponTypes
/// (SuperWeaponTypes.cs) changes the prefab it picks. For example TSAR=0, COBALT=2, HYPERSONIC=6,
/// EMP=7, DIRTYROCKET=9 and SILOROCKET=10.
/// </summary>
public class SuperWeaponBaseBuilder : MonoBehaviour
{
    //Dit is om en GameObject toe te voegen aan je nieuwe superRocket
    //Bepaal met SuperWeaponTypes enum wat voor een Gameobject je wil toevoegen

    public GameObject[] superWeaponPrefabs;
    public static SuperWeaponBaseBuilder _instance;

    void Awake()
    {
        if (_instance == null) {
            _instance = this;
        }
    }

    /// <summary>
    /// Array overload. Only TRIDENT uses every hitpoint; any other type is passed to the
    /// single-point overload with hitpoints[0], which builds its own base. hitpoints needs at least
    /// one entry.
    /// </summary>
    public void RequestSuperWeapon(SuperWeaponTypes swType, Vector3[] hitpoints, NationModel epicenter, AllianceModel alliance)
    {
        Transform centerTrans = alliance.GetEmblemTransform();

        GameObject go = new GameObject("SuperWeaponBase");
        go.transform.parent = centerTrans;

        // The base sits exactly at the emblem with no local rotation; the launch helpers aim it
        // later.
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        switch (swType)
        {

            case SuperWeaponTypes.TRIDENT:
                LaunchTrident(hitpoints, epicenter, alliance, go, centerTrans);
                break;            
            default:
                RequestSuperWeapon(swType, hitpoints[0], epicenter, alliance);
                break;
        }

    }
    /// <summary>
    /// Deze methode wordt gebruikt om een superrocket te spawnen.
    /// Deze krijgt nu de alliance van de sectorspeler binnen.  Deze moet je ook doorgeven naar de NRocket
    /// </summary>
    public void RequestSuperWeapon(SuperWeaponTypes swType, Vector3 hitpoint, NationModel epicenter, AllianceModel alliance)
    {
        // Every launch passes alliance.Nations[0] as the firing nation, so the alliance needs at
        // least one nation.
        Transform centerTrans = alliance.GetEmblemTransform();

        GameObject go = new GameObject("SuperWeaponBase");
        go.transform.parent = centerTrans;

        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        switch (swType)
        {
            case SuperWeaponTypes.TSAR:
                LaunchSuperRocket(hitpoint, epicenter, alliance, go, centerTrans, SuperWeaponTypes.TSAR);
                break;

            case SuperWeaponTypes.STEALTHBOMBER:

                // Aircraft spawn at this builder's own position, not at the base. Weapon.Awake
                // registers StealthBomber, Paratrooper and Satellite with AI.RocketMap as
                // aircraft, and of these only the paratrooper is also reported as a launch here.
                // Their prefab indices (1, 4, 5) are fixed and do not follow the enum.
                GameObject bomberGo = Instantiate(superWeaponPrefabs[1], transform.position, transform.rotation);
                StealthBomber bomber = bomberGo.GetComponent<StealthBomber>();

                bomber.LaunchTo(hitpoint, alliance.Nations[0], epicenter);
                bomber.transform.parent = go.transform;
                break;
            case SuperWeaponTypes.INFILTRATORS:

                GameObject paraGo = Instantiate(superWeaponPrefabs[4], transform.position, transform.rotation);
                Paratrooper para = paraGo.GetComponent<Paratrooper>();

                para.LaunchTo(hitpoint, alliance.Nations[0], epicenter);
                para.transform.parent = go.transform;
                AI.RocketMap.Instance.ReportRocketLaunch(para, alliance.Nations[0], epicenter, hitpoint);
                break;

            case SuperWeaponTypes.COBALT:

                LaunchSuperRocket(hitpoint, epicenter, alliance, go, centerTrans, SuperWeaponTypes.COBALT);

                break;

            case SuperWeaponTypes.IRONDOME:
                // The offensive Iron Dome is placed directly at the hitpoint with identity
                // rotation, using fixed index 3, and SetUpBases hands it the alliance.
                GameObject ironDomeGo = Instantiate(superWeaponPrefabs[3], hitpoint, Quaternion.identity);
                ironDomeGo.transform.parent = GameObject.Find("Introrocketlauncher").transform;
                IronDome ironDome = ironDomeGo.GetComponentInChildren<IronDome>();
                ironDome.SetUpBases(alliance);
                break;

            case SuperWeaponTypes.SATELLITE:

                //Control if sat exists already
                if (Satellite.SatelliteList == null || !Satellite.SatelliteList.ContainsKey(alliance.Name))
                {
                    // There is one satellite per alliance name; a new one is launched only when
                    // SatelliteList is null or has no entry for the alliance.
                    GameObject satGo = Instantiate(superWeaponPrefabs[5], transform.position, transform.rotation);
                    Satellite sat = satGo.GetComponent<Satellite>();
                    sat.transform.parent = go.transform;
                    sat.LaunchTo(hitpoint, alliance.Nations[0], epicenter);

                }
                else
                {
                    // An existing satellite shoots only when AllowFire is set. In both outcomes
                    // the base created above is destroyed, since nothing was parented to it.
                    Satellite sat = null;
                    Satellite.SatelliteList.TryGetValue(alliance.Name, out sat);
                    if (sat != null && sat.AllowFire)
                    {
                        sat.Shoot();
                    }
                    Destroy(go);
                }

                break;

            case SuperWeaponTypes.HYPERSONIC:

                LaunchSuperRocket(hitpoint, epicenter, alliance, go, centerTrans, SuperWeaponTypes.HYPERSONIC);

                break;

            case SuperWeaponTypes.EMP:

                LaunchSuperRocket(hitpoint, epicenter, alliance, go, centerTrans, SuperWeaponTypes.EMP);

                break;

            case SuperWeaponTypes.SILOROCKET:

                LaunchSuperRocket(hitpoint, epicenter, alliance, go, centerTrans, SuperWeaponTypes.SILOROCKET);
                break;

            case SuperWeaponTypes.TRIDENT:
                // TRIDENT is launched only through the array overload; here it just logs.
                Debug.Log("Should never enter here");
                break;
            case SuperWeaponTypes.ARSENALTHROWER:
                LaunchArsenalThrower(hitpoint, epicenter, alliance, go, centerTrans);
                break;
            case SuperWeaponTypes.DIRTYROCKET:
                LaunchSuperRocket(hitpoint, epicenter, alliance, go, centerTrans, SuperWeaponTypes.DIRTYROCKET);
                break;
        }

    }

    /// <summary>
    /// Only IRONDOME does anything beyond creating the base.
    /// </summary>
    public void RequestDefensiveSuperWeapon(SuperWeaponTypes swType, AllianceModel alliance)
    {
        Transform centerTrans = alliance.GetEmblemTransform();

        GameObject go = new GameObject("SuperWeaponBase");
        go.transform.parent = centerTrans;

        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        switch (swType)
        {
            case SuperWeaponTypes.IRONDOME:
                Vector3 spawnPos = alliance.GetPlayer().DME.NaiveMedianPos;
                GameObject ironDomeGo = Instantiate(superWeaponPrefabs[3], spawnPos, Quaternion.identity);
                ironDomeGo.transform.LookAt(Vector3.zero);
                // LookAt the origin points forward inward, so -forward * 100 places the dome 100
                // units from the origin in the direction of NaiveMedianPos. The raycast back
                // toward the origin then drops it onto the first surface hit; for example, a
                // median at (0, 0, 5) moves to (0, 0, 100) and then down to where the ray meets a
                // collider. Without a hit it stays at distance 100.
                ironDomeGo.transform.position = -ironDomeGo.transform.forward * 100f;
                RaycastHit hit;
                if (Physics.Raycast(ironDomeGo.transform.position, -ironDomeGo.transform.position, out hit)) {
                    print("Ironddome is hitting something");
                    ironDomeGo.transform.position = hit.point;
                }
                ironDomeGo.transform.parent = GameObject.Find("Introrocketlauncher").transform;
                IronDome ironDome = ironDomeGo.GetComponentInChildren<IronDome>();
                ironDome.SetUpBases(alliance);
                break;
            default:
                break;
        }
    }

    private void LaunchSuperRocket(Vector3 myHitpoint, NationModel myEpicenter, AllianceModel alliance, GameObject myRocketBase, Transform myEmblemTransform, SuperWeaponTypes swType)
    {
        // The up vector is the emblem's direction from the world origin, so the base faces the
        // hitpoint while staying radially upright.
        myRocketBase.transform.LookAt(myHitpoint, myEmblemTransform.position.normalized);

        // A separate "Rocketpath" holder copies the base pose and parents the rocket;
        // Weapon.Destroy removes this parent together with the rocket.
        GameObject rocketInstance = new GameObject("Rocketpath");
        rocketInstance.transform.position = myRocketBase.transform.position;
        rocketInstance.transform.rotation = myRocketBase.transform.rotation;

        GameObject rocketGo = Instantiate(superWeaponPrefabs[(int)swType], myRocketBase.transform.position,
            myRocketBase.transform.rotation);
        rocketGo.transform.SetParent(rocketInstance.transform);

        NRocket newRocket = rocketGo.GetComponent<NRocket>();
        newRocket.startTrans = myRocketBase.transform;
        newRocket.LaunchTo(myHitpoint, alliance.Nations[0], myEpicenter, -1);

        // Assigning Transform.parent keeps the holder's world position and rotation, so moving it
        // here does not shift the launched rocket.
        rocketInstance.transform.parent = GameObject.Find("Introrocketlauncher").transform;
        // This path and INFILTRATORS are the only launches the builder reports to AI.RocketMap.
        AI.RocketMap.Instance.ReportRocketLaunch(newRocket, alliance.Nations[0], myEpicenter, myHitpoint);
    }
    private void LaunchTrident(Vector3[] myHitpoints, NationModel myEpicenter, AllianceModel alliance, GameObject myRocketBase, Transform myEmblemTransform)
    {
        // The aim point is the mean of all hitpoints, while the rocket still receives every
        // hitpoint; for example, (0, 0, 10) and (0, 10, 0) give (0, 5, 5). Prefab index 8 is
        // fixed, not taken from the enum.
        Vector3 myHitpoint = Vector3.zero;
        foreach (Vector3 hp in myHitpoints) {
            myHitpoint += hp;
        }
        myHitpoint /= myHitpoints.Length;

        myRocketBase.transform.LookAt(myHitpoint, myEmblemTransform.position.normalized);
        GameObject rocketInstance = new GameObject("Rocketpath");
        rocketInstance.transform.position = myRocketBase.transform.position;
        rocketInstance.transform.rotation = myRocketBase.transform.rotation;

        GameObject rocketGo = Instantiate(superWeaponPrefabs[8], myRocketBase.transform.position,
            myRocketBase.transform.rotation);
        rocketGo.transform.SetParent(rocketInstance.transform);

        TridentRocket newRocket = rocketGo.GetComponent<TridentRocket>();
        newRocket.startTrans = myRocketBase.transform;
        newRocket.LaunchTo(myHitpoints, alliance.Nations[0], myEpicenter, -1);

        rocketInstance.transform.parent = GameObject.Find("Introrocketlauncher").transform;
    }
    private void LaunchArsenalThrower(Vector3 myHitpoint, NationModel myEpicenter, AllianceModel alliance, GameObject myRocketBase, Transform myEmblemTransform)
    {
        // The base is reset to the emblem's orientation, and the thrower spawns turned 90° about
        // the base's local X axis, from fixed index 11. Its holder stays at the scene root and
        // nothing is reported to AI.RocketMap.
        myRocketBase.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        Quaternion rocketBaseRotation = myRocketBase.transform.rotation * Quaternion.Euler(90,0,0);
        GameObject rocketInstance = new GameObject("Rocketpath");
        rocketInstance.transform.position = myRocketBase.transform.position;
        rocketInstance.transform.rotation = myRocketBase.transform.rotation;

        GameObject rocketGo = Instantiate(superWeaponPrefabs[11], rocketInstance.transform.position,
            rocketBaseRotation);
        rocketGo.transform.SetParent(rocketInstance.transform);

        // The component is looked up in children as well. Ini receives only the hitpoint and the
        // first nation, not the epicenter.
        ArsenalThrower arrow = rocketGo.GetComponentInChildren<ArsenalThrower>();
        arrow.Ini(myHitpoint, alliance.Nations[0]);
    }
    public static SuperWeaponBaseBuilder Instance
    {
        get
        {
            return _instance;
        }
    }
}
