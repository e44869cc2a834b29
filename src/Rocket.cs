/*
 * Implements a ballistic rocket on top of NRocket. It stays hidden at zero scale until launched
 * and opens a cluster of mini rockets during the last fifth of its flight. When it explodes, it
 * samples which nation lies under the impact point and under two rings of points around it, and
 * applies damage from each sample. It also registers the city hit, paints the surface and shakes
 * the camera. Save and Load add the cluster rotations to the NRocket data, and Load builds a fresh
 * rocket from the basic or advanced prefab.
 */
using UnityEngine;
using Models;
using System;
using System.Runtime.Serialization;
using AI;
using Utils;

public class Rocket : NRocket, IWeapon, ISaveLoad
{
	private Quaternion ministartrotation = Quaternion.identity;
	private Quaternion miniendrotation = Quaternion.identity;
    [HideInInspector]
    public bool StartScale = true;

    public override void Start()
	{
		// Unless DontIni is set, the grandparent transform becomes introrock when one exists, and
		// the mesh is shrunk to zero. Its original scale is kept in originallocalscale.
		if (!DontIni) {
			if(transform.parent != null && transform.parent.parent != null)
			{
				introrock = transform.parent.parent;
			}
			originallocalscale = rockettrans.localScale;
			rockettrans.localScale = new Vector3(0,0,0);
		}
		else
		{
			originallocalscale = rockettrans.localScale;
		}


	}

	public override void Update()
	{
		// Runs every frame, even while falling, before the flight update.
		FallDownUpdate();
        if (!fallDown&&started)
        {
            base.Update();
            if(_lerpPos>0.8f&&openanim)
            {
				// miniscale grows from 1 at lerp 0.8 to 5 at lerp 1.0, for example 3 at 0.9.
				miniscale = ((_lerpPos - 0.8f)*20) + 1;
                if (StartScale)
                {
                    miniparent.transform.localScale = new Vector3(miniscale, miniscale, 1);
                }
				// Identity marks a rotation that has not been captured yet. The start is taken on
				// the first frame past 0.8.
				if(ministartrotation == Quaternion.identity)
				{
					ministartrotation = miniparent.transform.rotation;
				}
				if(miniendrotation == Quaternion.identity)
				{
					// The end rotation is found by briefly facing the world origin, then the start
					// rotation is put back.
					miniparent.transform.LookAt(Vector3.zero);
					miniendrotation = miniparent.transform.rotation;
					miniparent.transform.rotation = ministartrotation;
				}
				// The blend factor goes from 0 to 1 as lerp goes from 0.8 to 1.0, and
				// Quaternion.Lerp clamps it.
				miniparent.transform.rotation = Quaternion.Lerp(ministartrotation, miniendrotation, (_lerpPos - 0.8f)*5);
				if(StartScale){
                foreach (GameObject minirocket in minirockets)
                {
                    // Each mini rocket gets the inverse of miniscale on its x and z axes.
                    minirocket.transform.localScale = new Vector3(1/miniscale, 1, 1/miniscale);
                }
				}
            }
		}
	}
	

	protected override void Explode(Vector3 position, bool reachedTargetPosition)
	{
        //查找錶面旗幟
        Transform FnGtrans = GameObject.FindGameObjectWithTag("fng").transform;
        //爆炸傷害處理用的類
        LookUpTextureColor colorcaster = UnityEngine.Object.FindObjectOfType<LookUpTextureColor>();
        //citymanager
        citymanager citys = UnityEngine.Object.FindObjectOfType<citymanager>();
        WriteTextureColor textureWriter = colorcaster.GetComponent<WriteTextureColor>();

        //==彈着點==
        //先在彈着點炸傷城市
        GameObject towardsEarth = new GameObject();
        towardsEarth.transform.position = position;
        towardsEarth.transform.rotation = transform.rotation;
        towardsEarth.transform.LookAt(FnGtrans);
        // After LookAt, this moves the probe one unit back along its forward axis, away from the
        // flag transform.
        towardsEarth.transform.Translate(new Vector3(0, 0, -1));
        NationModel targetnation = null;
        NationModel centernation = null;
        targetnation = colorcaster.MakeRocketColorCast(towardsEarth.transform.position);
        // centernation is the fallback target for ring samples that find no nation.
        if (targetnation != null)
        {
            centernation = targetnation;
        }

        //反饋被炸城市
        citys.RegisterRocketHit(towardsEarth.transform.position);
        //塗色！！生成污染！！
        textureWriter.WriteAnArea(towardsEarth.transform.position);
        if (targetnation != null)
        {
			targetnation.ReceiveDamage(1);
			targetnation.ReceiveDamage(1);
			targetnation.ReceiveDamage(1);
            targetnation.ReceiveDamage(1);
		}

        Destroy(towardsEarth);

        //==多射線間隔射向外圍==
        int rays = 3;
        // Inner ring of 3 probes at half the explosion radius, at 0°, 120° and 240°. With a radius
        // of 5, the first probe is offset (0, 2.5). Each probe deals 2 damage.
        for (int i = 0; i < rays; i++)
        {
            GameObject towardsEarth2 = new GameObject();
            towardsEarth2.transform.position = position;
            towardsEarth2.transform.rotation = transform.rotation;
            towardsEarth2.transform.LookAt(FnGtrans);
            towardsEarth2.transform.Translate(new Vector3(explosionradius / 2 * Mathf.Sin(Mathf.PI * 2 / rays * i), explosionradius / 2 * Mathf.Cos(Mathf.PI * 2 / rays * i), -1));
            targetnation = null;
            targetnation = colorcaster.MakeRocketColorCast(towardsEarth2.transform.position);
            if (targetnation != null)
			{
                targetnation.ReceiveDamage(1);
                targetnation.ReceiveDamage(1);
			}else if(centernation != null){
                centernation.ReceiveDamage(1);
                centernation.ReceiveDamage(1);
			}
            Destroy(towardsEarth2);
        }

        //==直接打出去的射線==
        rays = 6;
        // Outer ring of 6 probes at the full radius, shifted half a step to 30°, 90° and so on.
        // Each deals 1 damage, so at most 4 + 6 + 6 = 16 damage is applied in all.
        for (int i = 0; i < rays; i++)
        {
            GameObject towardsEarth2 = new GameObject();
            towardsEarth2.transform.position = position;
            towardsEarth2.transform.rotation = transform.rotation;
            towardsEarth2.transform.LookAt(FnGtrans);
            towardsEarth2.transform.Translate(new Vector3(explosionradius * Mathf.Sin(Mathf.PI * 2 / rays * (i + 0.5f)), explosionradius * Mathf.Cos(Mathf.PI * 2 / rays * (i + 0.5f)), -1));
            targetnation = null;
            targetnation = colorcaster.MakeRocketColorCast(towardsEarth2.transform.position);
            if (targetnation != null)
			{
                targetnation.ReceiveDamage(1);
			}else if(centernation != null){
                centernation.ReceiveDamage(1);
			}
            Destroy(towardsEarth2);
        }


        // The base explosion runs only after all damage has been applied.
        base.Explode(position, reachedTargetPosition);

        Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();

        RocketMap.Instance.ReportRocketExplosion(this, reachedTargetPosition);
	}

	public override void Save(SerializationInfo info)
	{
		base.Save(info);
		info.AddValue("ministartrotation", ministartrotation);
		info.AddValue("miniendrotation", miniendrotation);
	}
	public object Load(SerializationInfo info)
	{
		// The saved weapon type and advanced flag choose the prefab, and the new instance, not
		// this one, is returned.
		WeaponType billedWeaponType = (WeaponType)info.GetValue("weaponType", typeof(WeaponType));
		bool isAdvanced = (bool)info.GetValue("isAdvanced", typeof(bool));

		GameObject rocketGO;
		if (!isAdvanced)
		{
			rocketGO = Instantiate(GraphicsManager.Instance.BasicRocket(billedWeaponType));

		}
		else
		{
            //高級火箭
            rocketGO = Instantiate(GraphicsManager.Instance.AdvancedRocket(billedWeaponType));

		}
		Rocket rocket = rocketGO.GetComponent<Rocket>();
        ((NRocket)rocket).Load(info);

		rocket.miniendrotation = (Quaternion)info.GetValue("miniendrotation", typeof(Quaternion));
		rocket.ministartrotation = (Quaternion)info.GetValue("ministartrotation", typeof(Quaternion));

		//火箭靶綫
		if(Shell.Instance.Game.GetPlayerAlliance().GetTechTree().Drawtargetlines)
		{
			rocket.DrawTheLine();
		}

        //未發射則延遲發射
        if (!rocket.started)
        {
            rocket.StartCoroutine(rocket.DelayedLaunch());
        }

        return rocket;
	}
}
