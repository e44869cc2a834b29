/*
 * Computer-controlled player that forwards handler setup, teardown, turn actions and first-strike
 * reports to the Subcommandante held in the inherited ai field. IsHuman is fixed at false. Save
 * and Load persist only the weapon-display flag and ai.
 */
using Models;
using System.Runtime.Serialization;
using UnityEngine;


namespace FirstStrike.Player
{
    public class AIPlayer : NPlayer, ISaveLoad
    {
        public AIPlayer()
        {
        }

        public override void InitWithAlliance(AllianceModel alliance) 
        {
            base.InitWithAlliance(alliance);
        }

        public override void SetUpGameModelHandlers()
        {
            base.SetUpGameModelHandlers();
            ai.SetUpGameModelHandlers();
        }

        public override void TearDown()
        {
            base.TearDown();
            ai.TearDown();
        }

        public override void Act()
        {
            ai.Act();
        }

        public override void ReportFirstStrikeFrom(AllianceModel alliance)
        {
            ai.ReportFirstStrikeFrom(alliance);
        }

        public override bool IsHuman
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Load builds and returns a new AIPlayer rather than filling this one, and it reads the
        /// same two keys Save writes. _alliance is not stored, so the returned player holds no
        /// alliance until InitWithAlliance is called on it.
        /// </summary>
        public object Load(SerializationInfo info)
        {
            AIPlayer res = new AIPlayer();
            res._isWeaponDisplayUnlocked = (bool)info.GetValue("_isWeaponDisplayUnlocked", typeof(bool));
            res.ai = (AI.Subcommandante)info.GetValue("ai", typeof(AI.Subcommandante));
            return res;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("_isWeaponDisplayUnlocked", _isWeaponDisplayUnlocked);
            info.AddValue("ai", ai);
        }
    }
}
