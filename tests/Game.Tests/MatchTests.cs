using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        internal static readonly string[] NewMatch = { "click Do_Start_", "click Do_NewGame_",
            "click Do_ChooseWeapon_TRIDENT", "click Do_ChooseWeapon_STEALTHBOMBER", "click Do_StartGame_", "wait 3" };

        [Fact]
        public void ANewGameStartsWithTheChosenAllianceAndItsEnemies()
        {
            using (var world = new World())
            {
                Assert.Contains("menu: Title_1a", world.Run("screen"));
                world.Run(NewMatch);
                Assert.Contains("menu: Game_2a", world.Run("screen"));
                Assert.Equal("USA", world.Eval(() => Shell.Instance.Game.GetPlayerAlliance().Name.ToString()));
                Assert.Equal(world.Eval(() => FirstStrike.Player.PlayerSelection.Instance.NumCPUEnemies + 1), world.Eval(() => Shell.Instance.Game.GetAlliancesList().Count));
            }
        }
    }
}
