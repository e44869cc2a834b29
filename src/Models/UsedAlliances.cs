/*
 * Keeps one shared record of which alliances have been taken, plus two pools of super-weapon types
 * to hand out, one per slot. The single instance is created eagerly by a static field, and its
 * private constructor runs Reset. Reset empties the taken list and rebuilds both pools from every
 * SuperWeaponTypes value except NONE, each passed through Shuffle on its own.
 * GetRandomSWTypeForSlot and RemoveSWTypeFromListForSlot then use up those pools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI;

namespace Models
{
    public sealed class UsedAlliances
    {
        private UsedAlliances()
        {
            this.Reset();
        }

        public static UsedAlliances GetInstance()
        {
            return _instance;
        }

        public bool UseAlliance(AllianceName allianceName)
        {
            // An alliance that is already taken returns false with no change, so each name can be
            // claimed once per Reset.
            if(_usedAlliances.Contains(allianceName)) return false;
            _usedAlliances.Add(allianceName);
            return true;
        }

        public void Reset()
        {
            _usedAlliances = new List<AllianceName>();
            _swDistSlot0 = ((SuperWeaponTypes[]) Enum.GetValues (typeof(SuperWeaponTypes))).Cast<SuperWeaponTypes>().ToList();
            _swDistSlot0.Remove(SuperWeaponTypes.NONE);
            // ToList makes slot 1 a separate list, so the two pools are shuffled and used up
            // independently.
            _swDistSlot1 = _swDistSlot0.ToList<SuperWeaponTypes>();
            _swDistSlot0.Shuffle<SuperWeaponTypes>();
            _swDistSlot1.Shuffle<SuperWeaponTypes>();
        }
    	
    	public List<AllianceName> List
    	{
    		get{ return _usedAlliances; }
    	}
        
        public List<SuperWeaponTypes> _swDistSlot0, _swDistSlot1;
        
        /// <summary>
        /// slotInt 0 selects pool 0; any other value selects pool 1.
        /// </summary>
        public void RemoveSWTypeFromListForSlot(int slotInt, SuperWeaponTypes swType)
        {
            (slotInt == 0 ? _swDistSlot0 : _swDistSlot1).Remove(swType);
        }
        
        /// <summary>
        /// Takes the first entry in the slot's pool that differs from omitting, removes it and
        /// returns it. Example: pool [EMP, TSAR, COBALT] with omitting EMP returns TSAR and leaves
        /// [EMP, COBALT]. NONE is never in a pool, so the default takes the first entry. ElementAt
        /// throws when the pool is empty or holds only omitting.
        /// </summary>
        public SuperWeaponTypes GetRandomSWTypeForSlot(int slotInt, SuperWeaponTypes omitting = SuperWeaponTypes.NONE)
        {
            SuperWeaponTypes ret = SuperWeaponTypes.NONE;
            int index = 0;
            if (slotInt == 0)
            {
                for (; _swDistSlot0.ElementAt(index) == omitting; ++index) ;
                ret = _swDistSlot0.ElementAt(index);
                _swDistSlot0.RemoveAt(index);
            }
            else
            {
                for (; _swDistSlot1.ElementAt(index) == omitting; ++index) ;
                ret = _swDistSlot1.ElementAt(index);
                _swDistSlot1.RemoveAt(index);
            }

            return ret;
        }
        
        private List<AllianceName> _usedAlliances;
        private static readonly UsedAlliances _instance = new UsedAlliances();
        
        
        /// <summary>
        /// Twelve entries, one per alliance; NOTSET has none, so the indexer throws
        /// KeyNotFoundException for it.
        /// </summary>
        public static Dictionary<AllianceName, SuperWeaponTypes> SuperWeaponAllianceMapping = new Dictionary<AllianceName, SuperWeaponTypes>(){
            {AllianceName.USA, SuperWeaponTypes.TRIDENT},
            {AllianceName.WesternEurope, SuperWeaponTypes.STEALTHBOMBER},
            {AllianceName.NorthKorea, SuperWeaponTypes.DIRTYROCKET},
            {AllianceName.Russia, SuperWeaponTypes.TSAR},
            {AllianceName.IndiaPakistan, SuperWeaponTypes.EMP},
            {AllianceName.SouthAfrica, SuperWeaponTypes.SATELLITE},
            {AllianceName.China, SuperWeaponTypes.HYPERSONIC},
            {AllianceName.Brasil, SuperWeaponTypes.INFILTRATORS},
            {AllianceName.Australia, SuperWeaponTypes.SILOROCKET},
            {AllianceName.Israel, SuperWeaponTypes.IRONDOME},
            {AllianceName.Iran, SuperWeaponTypes.COBALT},
            {AllianceName.Kazakhstan, SuperWeaponTypes.ARSENALTHROWER},
        };
        
        
        
        //make sure these actually match the mapping
        public enum AllianceName
        {
            /// <summary>
            /// NOTSET is the first member, value 0, so it is also the default of any AllianceName
            /// field that is never assigned, such as assignedAllianceName.
            /// </summary>
            NOTSET,
            USA,
            WesternEurope,
            NorthKorea,
            Russia,
            IndiaPakistan,
            SouthAfrica,
            China,
            Brasil,
            Australia,
            Israel,
            Iran,
            Kazakhstan
        };
    }
}
