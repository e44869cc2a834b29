/*
 * Shared base for both player kinds. It creates one Subcommandante per player and keeps the
 * alliance it plays, passing that alliance to the ai when InitWithAlliance assigns it. Here
 * SetUpGameModelHandlers, TearDown, Act and ReportFirstStrikeFrom do nothing, while attack
 * warnings are always passed on to ai.
 */
using System;
using Models;
using UnityEngine;
using AI;

namespace FirstStrike.Player
{
	public abstract class NPlayer : IPlayer
	{
        protected AllianceModel _alliance;
        protected AI.Subcommandante ai;
        protected bool _isWeaponDisplayUnlocked;

		public NPlayer()
		{
			ai = new AI.Subcommandante();
		}

		public virtual void InitWithAlliance(AllianceModel alliance) 
        {
            // InitWithAlliance accepts an alliance only once; Reset sets _alliance back to null so
            // it can run again. The throw happens before the ai is told anything.
            if (_alliance != null)
            {
                throw new Exception("You are trying to asssign alliance " + alliance.Name + " to NPlayer, but it has already an assigned alliance");
            }

            _alliance = alliance;
            ai.InitWithAlliance(_alliance); 
        }

		public virtual void SetUpGameModelHandlers() {}
		public virtual void TearDown() {}
        public virtual void Reset()
        {
            _alliance = null;
        }

        public virtual void Act() { }
		public virtual void ReportFirstStrikeFrom(AllianceModel alliance) {}
        public virtual void ReportAttackWarning(NationModel targetNation, Weapon weapon)
        {
            ai.ReportAttackWarning(targetNation, weapon);
        }

		public AllianceModel Alliance
		{
			get { return _alliance; }
			// The setter assigns directly, without the once-only check and without passing the
			// alliance to ai.
			set { _alliance = value; }
		}

        public DecisionMapEntry DME
        {
            get { return ai.DME; }
        }

        public Subcommandante.CommandMode GetCommandMode()
        {
            return ai.GetCommandMode();
        }

        public void GlobalUnlockWeaponDisplay()
        {
            _isWeaponDisplayUnlocked = true;
        }

		public abstract bool IsHuman
		{
			get;
		}

        public bool IsWeaponDisplayUnlocked
        {
            get
            {
                return _isWeaponDisplayUnlocked;
            }
        }

        public Subcommandante AI
        {
            get
            {
                return ai;
            }
            set
            {
                ai = value;
            }
        }
	}
}
