/*
 * Contract for a game participant, human or not, that is bound to one alliance and can set up and
 * tear down game-model handlers, reset and act. It gives its command mode and a decision-map
 * entry, and it is told of first strikes and attack warnings.
 */
using AI;
using Models;

namespace FirstStrike.Player {
    public interface IPlayer {
        void InitWithAlliance (AllianceModel alliance);

        void SetUpGameModelHandlers ();

        void TearDown ();

        void Reset ();

        void Act ();

        bool IsHuman { get; }

        AllianceModel Alliance { get; set; }

        DecisionMapEntry DME { get; }

        bool IsWeaponDisplayUnlocked { get; }

        AI.Subcommandante.CommandMode GetCommandMode ();

        void ReportFirstStrikeFrom (AllianceModel alliance);

        void ReportAttackWarning (NationModel targetNation, Weapon weapon);

        void GlobalUnlockWeaponDisplay ();
    }
}
