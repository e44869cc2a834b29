using System.Linq;
using AI;
using Models;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 16: the computer alliances act on their own in a match started through the Host.</summary>
    public class AITests
    {
        // Per computer alliance: nations, tech levels summed and rockets launched (attacks of its nations).
        static int[][] Computers()
        {
            return Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI).Select(a => new[] { a.Nations.Count,
                new[] { TechTree.Branches.MISSILE, TechTree.Branches.NATION, TechTree.Branches.RECON, TechTree.Branches.EFFICIENCY }.Sum(b => a.GetTechTree().GetLevel(b)),
                a.Nations.Sum(n => n.NumAttacksOverall) }).ToArray();
        }

        [Fact]
        public void ComputerAlliancesExpandAndResearchThenAttackOnceThePlayerHasAttacked()
        {
            using (var world = new World())
            {
                world.Run(MatchTests.NewMatch);
                int[][] start = world.Eval(() => Computers());
                world.Run("wait 90");
                int[][] standBy = world.Eval(() => Computers());
                Assert.All(standBy.Zip(start, (now, was) => now[0] + now[1] > was[0] + was[1]), Assert.True);
                Assert.All(standBy, c => Assert.Equal(0, c[2]));

                world.Run("tap USA_California", "click SelectAttack_", "tap MX_Mexico", "wait 120");
                int[][] standard = world.Eval(() => Computers());
                Assert.Equal(new[] { "Standard" }, world.Eval(() => Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI)
                    .Select(a => a.GetPlayer().GetCommandMode().ToString()).Distinct().ToArray()));
                Assert.True(standard.Sum(c => c[2]) > 0, "no computer alliance launched a rocket");
            }
        }
    }
}
