/*
 * Implements a display-only rocket. It flies through NRocket, opens its mini-rocket cluster after
 * 80% of the flight, and at 98% spawns explosion effects under introrock, at each mini rocket or
 * at itself. It then hides its renderer and calls Reset, and its Explode never calls the base
 * version.
 */
using UnityEngine;
using Models;
using Utils;

public class RocketDummy : NRocket, IWeapon
{
	public override void Update()
	{
		if (started)
		{
			base.Update();
			if(_lerpPos>0.8f&&openanim)
			{
				// Here miniscale starts at 0 at lerp 0.8 and reaches 3 at 1.0.
				miniscale = (_lerpPos - 0.8f)*15;
				miniparent.transform.localScale = new Vector3(miniscale,miniscale,1);
				foreach(GameObject minirocket in minirockets)
				{
					minirocket.transform.localScale = new Vector3(1/miniscale,1,1/miniscale);
				}
			}
			if(_lerpPos >= 0.98f)
			{
					
				// Cleared first, so the explosion runs only once.
				started = false;
				if(openanim)
				{
					openanim = false;
					foreach(GameObject minirocket in minirockets)
					{
						Explode(minirocket.transform.position,true);
					}
				}
				else{
				        Explode(transform.position,true);
						
				}
			}
		}		
	}

			
	protected override void Explode(Vector3 position, bool reachedTargetPosition)
	{
		GameObject prefab = GameObject.Instantiate(explosion,position, transform.rotation);
		prefab.transform.parent = introrock;
		rocket.enabled = false;
		Reset();
	}

	public override void LaunchTo(Vector3 launchtarget)
	{
		base.LaunchTo(launchtarget);
		GameObject startprefab = GameObject.Instantiate(startsmoke,transform.position,transform.rotation);
		startprefab.transform.parent = introrock;
		started = true;
	}
}
