/*
 * Carries one AI instruction: its type, a priority that picks the OrderQueue stack it goes into,
 * and its creation time. It can also carry optional context: an alliance to focus on, and for
 * auto-defend, the nation in need and the attacking weapon. Save writes the alliance and nation by
 * name and the weapon as an integer id, and Load reads these keys into a new instance.
 */
using Models;
using UnityEngine;
using System.Runtime.Serialization;

namespace AI
{
    public class Order : ISaveLoad
    {
        private OrderType _type;
        private OrderPrio _prio;
        private float time;
        private AllianceModel _focusOn = null;
        private NationModel _nationInNeed = null;
        private Weapon _attackingWeapon = null;


        public int WeaponId;

        public Order(OrderType type, OrderPrio prio = OrderPrio.Default)
        {
            _type = type;
            _prio = prio;
            _focusOn = null;
            // Time.time is Unity's time in seconds since the game started.
            time = Time.time;
        }

        /// <summary>
        /// Used only by Load.
        /// </summary>
        private Order() { }
        


        public OrderType Type { get { return _type; } }
        public OrderPrio Priority { get { return _prio; } }
        public AllianceModel FocusOn { get { return _focusOn; } set { _focusOn = value; } }
        public NationModel nationInNeed { get { return _nationInNeed; } set { _nationInNeed = value; } }
        public Weapon attackingWeapon { get { return _attackingWeapon; } set { _attackingWeapon = value; } }

        public enum OrderType
        {
            None,
            Arm, // robot: take weapons from factory
            Disarm, // robot: put weapons back in factory
            Attack, // general: send robot with weapions to attack enemy
            Defend,
            AutoDefend,
            FirstStrike,
            CounterStrike,
            Expand, // interior: expand own area
            Research, // research

        };


        /// <summary>
        /// High is declared first, so it has the value 0. OrderQueue switches on the member name,
        /// not the number.
        /// </summary>
        public enum OrderPrio
        {
            High,
            Default,
            Low
        }

        public object Load(SerializationInfo info)
        {
            Order o = new Order();
            o._type = (OrderType)info.GetValue("_type", typeof(OrderType));
            o._prio = (OrderPrio)info.GetValue("_prio", typeof(OrderPrio));
            o.time = (float)info.GetValue("time", typeof(float));

            UsedAlliances.AllianceName name = (UsedAlliances.AllianceName)info.GetValue("allianceName", typeof(UsedAlliances.AllianceName));
            // The alliance and nation are looked up from the name keys that Save wrote.
            o._focusOn = SaveLoadUtil.GetAllianceByName(info, "allianceName");
            o._nationInNeed = SaveLoadUtil.GetNationByName(info, "nationName");
            o.WeaponId = (int)info.GetValue("WeaponID", typeof(int));

            return o;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("_type", _type);
            info.AddValue("_prio", _prio);
            info.AddValue("time", time);
            SaveLoadUtil.WriteAllianceName(_focusOn, info, "allianceName");
            SaveLoadUtil.WriteNationName(_nationInNeed, info, "nationName");
            // The weapon is stored only as its hash code, with 0 when there is none. Load puts
            // this number in WeaponId and leaves attackingWeapon null.
            info.AddValue("WeaponID", _attackingWeapon == null ? 0 : _attackingWeapon.GetHashCode());
        }
    }
}
