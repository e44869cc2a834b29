/*
 * Tracks one nation's weapon counts and how many rockets it may hold. Counts live in an array
 * indexed by Weapon.WeaponType; Cruise, IRBM and ICBM count as rockets and are limited by
 * TotalRocketCapacity. Capacity follows the nation's health: every HealthRecalculatedEvent reruns
 * RecalculateCapacity, which scales the tech tree's maximum to health and drops surplus rockets,
 * ICBM first. On alliance assignment the nation's legacy weapon counts may replace the array, and
 * Save and Load move the state through SerializationInfo under "arsenal." keys.
 */
using System;
using AI;
using FirstStrike;
using UnityEngine;
using System.Runtime.Serialization;

namespace Models
{
    public class NationArsenal : ISaveLoad
    {
        private NationModel nationModel;
        public int[] NumOfWeaponsToBuild { get; set; }
        public int[] NumOfWeaponsToDebuild { get; set; }
        private int[] startNumOfWeapons;
        private int startRocketCapacity;
        private int rocketCapacity;
        /// <summary>
        /// Indexed by (int)Weapon.WeaponType; starts with 5 slots, while Clear and a health of zero
        /// resize it to the enum's member count.
        /// </summary>
        private int[] numOfWeapons = new int[5];
        private int maxRockCap;
        /// <summary>
        /// Added to MaxRocketCapacity in TotalRocketCapacity, where the sum is capped at 5.
        /// </summary>
        public int AdditionalRocketCapacity;

        public NationArsenal(NationModel nationModel)
        {
            this.nationModel = nationModel;
            // Ties capacity to every health change, including the one NationHealth makes when an
            // alliance is assigned.
            this.nationModel.NationHealth.HealthRecalculatedEvent += HandleHealthRecalculatedEvent;
            this.nationModel.AllianceAssignedEvent += this.HandleAllianceAssignedEvent;
        }

        private void HandleAllianceAssignedEvent(object sender, EventArgs e)
        {
            // Legacy counts are adopted, and the handler unsubscribes, only when the legacy
            // alliance name matches the assigned alliance; a mismatch keeps it listening for a
            // later assignment.
            if (nationModel.GetLegacyAllianceName() == this.nationModel.Alliance.Name)
            {
                numOfWeapons = nationModel.GetLegacyNumOfWeapons();
                nationModel.AllianceAssignedEvent -= HandleAllianceAssignedEvent;
            }
        }   


        private void HandleHealthRecalculatedEvent(object sender, EventArgs e)
        {
            RecalculateCapacity();
        }
            
        public void AddWeapon(Weapon.WeaponType type)
        {
            // Rockets are added only while below capacity, and a full arsenal ignores the call
            // without any signal; other weapon types have no limit here.
            if (type == Weapon.WeaponType.Cruise || type == Weapon.WeaponType.IRBM || type == Weapon.WeaponType.ICBM)
            {
                if (this.TotalRockets < this.TotalRocketCapacity)
                {
                    numOfWeapons[(int)type] += 1;
                }
            }
            else
            {
                numOfWeapons[(int)type] += 1;
            }
        }

        public void RemoveWeapon(Weapon.WeaponType type)
        {
            // Counts never go below 0: removing from an empty slot leaves it at 0.
            numOfWeapons[(int)type]--;
            if (numOfWeapons[(int)type] < 0)
            {
                numOfWeapons[(int)type] = 0;
            }
        }

        public bool HasWeaponOfType(Weapon.WeaponType type)
        {
            return NumWeaponsOfType(type) > 0;
        }

        public int NumWeaponsOfType(Weapon.WeaponType type)
        {
            var weaponIndex = (int)type;
            return numOfWeapons[weaponIndex];
        }

        public void Clear()
        {
            // The new array has one slot per WeaponType member, all 0, and capacity is then
            // recalculated from current health.
            numOfWeapons = new int[Enum.GetNames(typeof(Weapon.WeaponType)).Length];
            RecalculateCapacity();
        }

        public int TotalRockets
        {
            get
            {
                return NumWeaponsOfType(Weapon.WeaponType.Cruise) +
                    (NumWeaponsOfType(Weapon.WeaponType.IRBM)) +
                    (NumWeaponsOfType(Weapon.WeaponType.ICBM));
            }
        }

        public int MaxRocketCapacity
        {
            get
            {
                return maxRockCap;
            }
            set
            {
                maxRockCap = value;
            }
        }

        public int TotalRocketCapacity
        {
            get
            {
                // Example: MaxRocketCapacity 4 plus AdditionalRocketCapacity 3 gives 7, returned
                // as 5.
                int num = MaxRocketCapacity + AdditionalRocketCapacity;
                if (num > 5)
                {
                    num = 5;
                }
                return num;
            }
        }

        public bool CanBuildRockets
        {
            get
            {
                return TotalRockets < TotalRocketCapacity;
            }
        }

        /// <summary>
        /// Needs free capacity first. Cruise is then always allowed, IRBM and ICBM follow the
        /// alliance tech tree unlocks, and every other type is refused. Without a nation or
        /// alliance it logs and returns false.
        /// </summary>
        public bool CanBuildRocketOfType(Weapon.WeaponType type)
        {
            if (CanBuildRockets)
            {
                if(nationModel == null || nationModel.Alliance == null)
                {
                    Debug.Log("NULL Alliance");
                    return false;
                }
                TechTree techTree = nationModel.Alliance.GetTechTree();

                var retVal = false;
                switch (type)
                {
                    case Weapon.WeaponType.Cruise:
                        retVal = true;
                        break;
                    case Weapon.WeaponType.IRBM:
                        retVal = techTree.Irbmunlock;
                        break;
                    case Weapon.WeaponType.ICBM:
                        retVal = techTree.Icbmunlock;
                        break;
                    default:
                        retVal = false;
                        break;
                }
                return retVal;
            }
            else
            {
                return false;
            }
        }


        public void RecalculateCapacity()
        {
            if (this.nationModel.Alliance != null)
            {
                // In any other SaveLoad state, capacity and counts are left as they are, though
                // the weapon bar is still updated below.
                if (SaveLoad.state == SaveLoad.States.idle || SaveLoad.state == SaveLoad.States.afterLoad)
                {
                    TechTree techTree = this.nationModel.Alliance.GetTechTree();
                    if (this.nationModel.Health == techTree.MaxHealth)
                    {
                        this.MaxRocketCapacity = techTree.MaxRocketCapacity;
                    }
                    else if (this.nationModel.Health > 0)
                    {
                        // A damaged but living nation gets capacity scaled by health, rounded
                        // down, plus one. Example: maximum 4, max health 12, health 5 gives
                        // floor(1.67) + 1 = 2; health 11 gives floor(3.67) + 1 = 4, kept at most 4
                        // by Mathf.Min.
                        this.MaxRocketCapacity = Mathf.Min(techTree.MaxRocketCapacity, Mathf.FloorToInt(techTree.MaxRocketCapacity / (float)techTree.MaxHealth * this.nationModel.Health) + 1);
                    }
                    else
                    {
                        // At health 0 or below, capacity drops to 0 and all weapons, rockets or
                        // not, are wiped.
                        MaxRocketCapacity = 0;
                        numOfWeapons = new int[Enum.GetNames(typeof(Weapon.WeaponType)).Length];
                    }

                    // Trims surplus rockets one at a time, ICBM first, then IRBM, then Cruise.
                    // Each pass removes one, because a total above capacity means some rocket
                    // count is positive. The loop is skipped when capacity is 0.
                    while (this.TotalRockets > this.TotalRocketCapacity && this.TotalRocketCapacity > 0)
                    {
                        if (NumWeaponsOfType(Weapon.WeaponType.ICBM) > 0)
                        {
                            this.RemoveWeapon(Weapon.WeaponType.ICBM);
                        }
                        else if (NumWeaponsOfType(Weapon.WeaponType.IRBM) > 0)
                        {
                            this.RemoveWeapon(Weapon.WeaponType.IRBM);
                        }
                        else if (NumWeaponsOfType(Weapon.WeaponType.Cruise) > 0)
                        {
                            this.RemoveWeapon(Weapon.WeaponType.Cruise);
                        }
                    }
                }
                // Runs even when the state check above skipped the recalculation.
                this.nationModel.UpdateWeaponBar();
            }
            else
            {
                Debug.Log("Alliance is null");
            }
        }

        public void Save(SerializationInfo info)
        {
            // Keys must match those read in Load; arrays are stored as whole values.
            info.AddValue("arsenal.startNumOfWeapons", startNumOfWeapons);
            info.AddValue("arsenal.numOfWeapons", numOfWeapons);
            info.AddValue("arsenal.startRocketCapacity", startRocketCapacity);
            info.AddValue("arsenal.rocketCapacity", rocketCapacity);
            info.AddValue("arsenal.NumOfWeaponsToBuild", NumOfWeaponsToBuild);
            info.AddValue("arsenal.NumOfWeaponsToDebuild", NumOfWeaponsToDebuild);
            info.AddValue("arsenal.MaxRocketCapacity", this.MaxRocketCapacity);
            info.AddValue("arsenal.AdditionalRocketCapacity", this.AdditionalRocketCapacity);
        }

        public object Load(SerializationInfo info)
        {
            // Reads the same keys Save wrote, and a missing key makes GetValue throw.
            // MaxRocketCapacity comes straight from the save rather than from RecalculateCapacity.
            startNumOfWeapons = (int[])info.GetValue("arsenal.startNumOfWeapons", typeof(int[]));
            numOfWeapons = (int[])info.GetValue("arsenal.numOfWeapons", typeof(int[]));
            startRocketCapacity = (int)info.GetValue("arsenal.startRocketCapacity", typeof(int));
            rocketCapacity = (int)info.GetValue("arsenal.rocketCapacity", typeof(int));
            NumOfWeaponsToBuild = (int[])info.GetValue("arsenal.NumOfWeaponsToBuild", typeof(int[]));
            NumOfWeaponsToDebuild = (int[])info.GetValue("arsenal.NumOfWeaponsToDebuild", typeof(int[]));
            MaxRocketCapacity = (int)info.GetValue("arsenal.MaxRocketCapacity", typeof(int));
            AdditionalRocketCapacity = (int)info.GetValue("arsenal.AdditionalRocketCapacity", typeof(int));
            // Returns null; the state is restored into this instance.
            return null;
        }
    }
}
