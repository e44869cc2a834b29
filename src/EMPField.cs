using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using Models;
using AI;

/// <summary>
/// Field left by the EMP rocket where it hit. For lifetime seconds every rocket on the rocket map
/// that flies above the ground within radius of the field, and was not fired by the field's
/// alliance, is made to fall down once.
/// </summary>
public class EMPField : MonoBehaviour, ISaveLoad
{
    public float radius = 10f;
    public float lifetime = 45f;

    private float upTime;
    private AllianceModel owner;
    private List<NRocket> fallen = new List<NRocket>();

    /// <summary>
    /// The field belongs to the alliance of the nation that fired the EMP rocket.
    /// </summary>
    public void Build(INationView firingNationView)
    {
        owner = firingNationView.GetModel().Alliance;
    }

    void Update()
    {
        upTime += Time.deltaTime;
        if (upTime >= lifetime)
        {
            Destroy(gameObject);
            return;
        }

        // Rocket positions are dropped onto the sphere the field lies on, so the field reaches any
        // height above its area.
        float groundRadius = transform.position.magnitude;
        foreach (RocketMapEntry entry in RocketMap.Instance.Map.ToList())
        {
            NRocket rocket = entry.ReturnRocket as NRocket;
            if (rocket == null || rocket.alliance == owner || fallen.Contains(rocket))
                continue;
            Vector3 ground = rocket.transform.position.normalized * groundRadius;
            if ((ground - transform.position).sqrMagnitude <= radius * radius)
            {
                fallen.Add(rocket);
                rocket.FallDown();
            }
        }
    }

    #region Save, Load
    public object Load(SerializationInfo info)
    {
        GameObject prefab = SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[(int)SuperWeaponTypes.EMP].GetComponent<EMPRocket>().EMPEffectPrefab;
        GameObject fieldGO = Instantiate(prefab, (Vector3)info.GetValue("position", typeof(Vector3)), (Quaternion)info.GetValue("rotation", typeof(Quaternion)));
        EMPField field = fieldGO.GetComponent<EMPField>();
        field.owner = SaveLoadUtil.GetAllianceByName(info, "owner");
        field.upTime = (float)info.GetValue("upTime", typeof(float));
        return field;
    }

    public void Save(SerializationInfo info)
    {
        info.AddValue("position", transform.position);
        info.AddValue("rotation", transform.rotation);
        SaveLoadUtil.WriteAllianceName(owner, info, "owner");
        info.AddValue("upTime", upTime);
    }
    #endregion
}
