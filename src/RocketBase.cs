/*
 * Launches rocket visuals from this launcher toward a point or a target object. Every fire method
 * follows the same path: turn the launcher to face the target, create an empty holder object at
 * the launcher's pose, spawn a rocket prefab as a child of that holder, start the rocket's own
 * launch, then move the holder under the shared IntroRocket container. Only attack rockets are
 * reported to RocketMap, and only they carry nation data.
 */
using UnityEngine;
using AI;
using Models;
using NAP;
using FirstStrike.Player;

public class RocketBase : MonoBehaviour 
{
	public Transform rockettarget;
    /// <summary>
    /// Up vector captured in Start, so LookAt always uses the launcher's original up and not one
    /// changed by earlier aiming.
    /// </summary>
    public Vector3 initialup;
    void Start()
    {
        this.initialup = transform.up;
    }

	public void FireRocket(Vector3 target, bool upgrade, Weapon.WeaponType type, NationModel firingNation, NationModel targetNation)
	{
        transform.LookAt(target, initialup);


        // Empty holder at the launcher's pose. The rocket is parented to it, and the holder is
        // what goes into the shared container.
        GameObject g = new GameObject();

        g.transform.position = this.transform.position;
        g.transform.rotation = this.transform.rotation;


		GameObject go;
		if (!upgrade) 
		{
			// The prefab depends on both the weapon type and the upgrade flag.
			go = Instantiate(GraphicsManager.Instance.BasicRocket(type), transform.position, transform.rotation);
		}
		else
		{
			 go = Instantiate(GraphicsManager.Instance.AdvancedRocket(type), transform.position, transform.rotation);
		}

        go.transform.parent = g.transform;

		NRocket r = go.GetComponent<NRocket>();
        r.isAdvanced = upgrade;
        r.weaponType = type;
        
        // This stores a reference to the launcher's transform, not a copy of its pose.
        r.startTrans = this.transform;
		// Rocket fields are set before LaunchTo, so the launch sees the advanced flag and weapon
		// type.
		r.LaunchTo(target, firingNation, targetNation, -1f);

        g.transform.parent = GraphicsManager.Instance.IntroRocket;//我的火箭 射向目标的容器
        RocketMap.Instance.ReportRocketLaunch(r, firingNation, targetNation, target);
    }


    public void FireInterceptRocket(GameObject target, bool upgrade)
    {
        FireInterceptRocket(target, upgrade, false);
    }

    public void FireInterceptRocketToMissTarget(GameObject target, bool upgrade)
    {
        FireInterceptRocket(target, upgrade, true);
    }

    /// <summary>
    /// Both public intercept methods lead here. willMiss picks LaunchAndMissAt over LaunchAt, and
    /// the type is fixed to Cruise.
    /// </summary>
    private void FireInterceptRocket(GameObject target, bool upgrade, bool willMiss = false)
    {
        transform.LookAt(target.transform.position, initialup);

        GameObject g = new GameObject();

        g.transform.position = this.transform.position;
        g.transform.rotation = this.transform.rotation;

        GameObject go;
        if (!upgrade)
        {
            go = Instantiate(GraphicsManager.Instance.InterceptRocket, transform.position, transform.rotation);
        }
        else
        {
            go = Instantiate(GraphicsManager.Instance.AdvancedInterceptRocket, transform.position, transform.rotation);
        }

        go.transform.parent = g.transform;

        Rocket_Intercept r = go.GetComponent<Rocket_Intercept>();
        if (!willMiss)
        {
            r.LaunchAt(target);
        }
        else
        {
            r.LaunchAndMissAt(target);
        }
        r.isAdvanced = upgrade;
        r.weaponType = Weapon.WeaponType.Cruise;

        g.transform.parent = GraphicsManager.Instance.IntroRocket;
    }


    /// <summary>
    /// Only an int picks the prefab. No nation data is given and RocketMap is not told.
    /// </summary>
    public void FireDummyRocket(Vector3 target, int type)
    {
        transform.LookAt(target, initialup);

        GameObject g = new GameObject();

        g.transform.position = this.transform.position;
        g.transform.rotation = this.transform.rotation;

        GameObject go = Instantiate(GraphicsManager.Instance.DummyRocket(type), transform.position, transform.rotation);

        go.transform.parent = g.transform;

        RocketDummy r = go.GetComponent<RocketDummy>();
        r.LaunchTo(target);

        g.transform.parent = GraphicsManager.Instance.IntroRocket;
    }
}
