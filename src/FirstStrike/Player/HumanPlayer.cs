/*
 * Player driven by the user. The constructor binds it to the HumanPlayerController on the scene
 * object Player1Control, and ReportPlayerAction turns a PlayerView.Command into a
 * UserInteractionEvent. First-strike and super-weapon requests go through the Subcommandante in
 * ai, with this player's alliance passed for super weapons. Expansion, quick defence, interceptor
 * and rocket requests go straight to the given NationModel, with null as the first argument where
 * one is taken. Save and Load persist the weapon-display flag and ai.
 */
using Models;
using System;
using Controllers;
using UnityEngine;
using System.Runtime.Serialization;

namespace FirstStrike.Player
{
    public class HumanPlayer : NPlayer, ISaveLoad
    {
        public class UserInteractionEventArgs : EventArgs
        {
            public UserInteractionEventArgs() {}

            public PlayerView.Command UserCommand { get; set; }
        }

        private HumanPlayerController controller;

        /// <summary>
        /// Construction needs a scene object named Player1Control that carries a
        /// HumanPlayerController. The weapon display starts unlocked here, while the inherited bool
        /// field otherwise keeps its default of false.
        /// </summary>
        public HumanPlayer() : base ()
        {
            GameObject controllerObject = GameObject.Find("Player1Control");
            controller = controllerObject.GetComponent<HumanPlayerController>();
            controller.SetModel(this);

            _isWeaponDisplayUnlocked = true;
        }

        public override void InitWithAlliance(AllianceModel alliance) 
        {
            base.InitWithAlliance(alliance);
        }

        public override void SetUpGameModelHandlers()
        {
            base.SetUpGameModelHandlers();
        }

        public override void TearDown()
        {
            base.TearDown();
            ai.TearDown();
        }

        public void ReportPlayerAction(PlayerView.Command command)
        {
            // The args object is built only when a handler is attached; with no subscribers the
            // command is dropped.
            if (UserInteractionEvent != null)
            {
                UserInteractionEventArgs args = new UserInteractionEventArgs();
                args.UserCommand = command;
                
                UserInteractionEvent(this, args);
            }
        }

        /// <summary>
        /// The event is declared as plain EventHandler, so handlers must cast the EventArgs to
        /// UserInteractionEventArgs to read UserCommand.
        /// </summary>
        public event EventHandler UserInteractionEvent;

        public override bool IsHuman
        {
            get
            {
                return true;
            }
        }

        public void RequestFirstStrike(Vector3 hitpoint, NationModel epicenter)
        {
            ai.RequestFirstStrike(hitpoint, epicenter, false);
        }

        public void RequestSuperWeapon(SuperWeaponTypes swType, Vector3[] hitpoints, NationModel epicenter)
        {
            ai.RequestSuperWeapon(swType, hitpoints, epicenter, _alliance);
        }

        public void RequestSuperWeapon(SuperWeaponTypes swType, Vector3 hitpoint, NationModel epicenter)
        {
            ai.RequestSuperWeapon(swType, hitpoint, epicenter, _alliance);
        }

        /// <summary>
        /// ExpandTo is called on the attacking nation with null and 0f for its first and third
        /// arguments.
        /// </summary>
        public void ExpandTo(NationModel attackingNation, NationModel targetNation)
        {
            attackingNation.ExpandTo(null, targetNation, 0f);
        }

        public void RequestQuickDefend(NationModel nation)
        {
            nation.RequestQuickDefend();
        }

        public void RequestInterceptorLaunch(NationModel nation, Weapon weapon)
        {
            nation.RequestInterceptorLaunch(null, weapon);
        }

        public bool RequestRocketLaunch(NationModel nation, Vector3 target, NationModel targetNation)
        {
            return nation.RequestRocketLaunch(null, target, targetNation);
        }

        public object Load(SerializationInfo info)
        {
            // Load goes through the constructor, so the loaded instance binds the Player1Control
            // controller to itself through SetModel. The keys match those written by Save.
            HumanPlayer res = new HumanPlayer();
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
