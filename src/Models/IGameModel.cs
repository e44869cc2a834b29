/*
 * Contract for the central game model. It covers action delays, the current state, the alliance
 * list and the player's alliance, and events for changes of state and command mode. It also
 * handles true-ending checks, stopping the game, the menu relay and a running damage total.
 */
using System;
using System.Collections.Generic;

namespace Models {
    public interface IGameModel {
        float GetActionDelay ();

        float GetInitalActionDelay ();

        GameModel.State GetGameState ();

        List<AllianceModel> GetAlliancesList ();

        AllianceModel GetPlayerAlliance ();

        event EventHandler GameStateChangedEvent;

        bool StandByAtBeginning { get; }

        event EventHandler GlobalStandardCommandModeEvent;

        event EventHandler GlobalTowardsTrueEndingCommandModeEvent;

        bool TowardsTrueEnding { get; }

        void CheckForTrueEnding ();

        void GlobalUnlockWeaponDisplay ();

        void StopGame ();

        IMenuSwitcherRelay GetMenuSwitcherRelay ();

        void AddTotalDamage ();

        float TotalDamage { get; }
    }
}
