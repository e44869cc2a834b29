
/*
 * Drives a five-life superweapon rocket that sheds a visible part each time it is hit. On
 * exploding it applies its own damage table, shakes the camera twice and reports the explosion to
 * the rocket map. Save and Load defer to the base, and Load returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;



public class TSAR : NRocket, ISuperWeapon
{
  public GameObject[] falloffs;

  public GameObject fallexplo;

  public override void Update()
  {
    // Runs the fall-down step before the base update.
    FallDownUpdate();
    base.Update();
  }

  public override void Awake()
  {
    weaponType = WeaponType.SUPERWEAPON;
    superWeaponType = SuperWeaponTypes.TSAR;
    startLives = 5;

    base.Awake();
  }





  public override void GotHit()
  {
    base.GotHit();

    // Uses _lives as the index, so falloffs needs a slot for each lives value reachable after a
    // hit. A destroyed part then compares equal to null in Unity and is not shed twice.
    if (falloffs[_lives] != null)
    {
      Instantiate(fallexplo, falloffs[_lives].transform.position, Quaternion.identity);
      Destroy(falloffs[_lives]);
    }
  }

  


  protected override void Explode(Vector3 position, bool reachedTargetPosition)
  {
    CreateDamage(explosionradius, new KeyValuePair<int, int>[] { new KeyValuePair<int, int>(1, 10), new KeyValuePair<int, int>(3, 8), new KeyValuePair<int, int>(6, 7), new KeyValuePair<int, int>(10, 6), new KeyValuePair<int, int>(16, 5), new KeyValuePair<int, int>(24, 4) }, transform);

    base.Explode(position, reachedTargetPosition);

    // Called twice to give a stronger shake.
    Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();
    Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();


    AI.RocketMap.Instance.ReportRocketExplosion(this, reachedTargetPosition);
  }









  public override void Save(SerializationInfo info)
  {
    base.Save(info);
  }

  public object Load(SerializationInfo info)
  {
    base.Load(info);
    
    // Returns null, unlike StealthBomber.Load, which returns a new instance.
    return null;
  }
}
