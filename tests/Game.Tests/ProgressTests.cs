/*
 * Checks that texts on screen come from the shipped language file and that wins, unlocks,
 * missions, Steam stats, enemy counts and the credits visit are counted and kept over a restart.
 * Text reads a key's English text straight from Localization/texts.tsv, so assertions need no
 * copied strings. WinBySurrender ends a running match won without playing it. The static unlocked
 * field lets the UnlockEvent handler, attached inside Eval, record the alliance name for the test
 * to read. The last test runs the first language load in a separate AppDomain.
 */
using System;
using System.IO;
using System.Linq;
using Localization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests
    {
        // The English text of a key as the language file that ships with the game holds it.
        static string Text(string key)
        {
            // Splits each line on tabs and returns the second column of the first line whose first
            // column is the key. First throws if no line has the key.
            return File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization", "texts.tsv"))
                .Select(l => l.Split('\t')).First(c => c[0] == key)[1];
        }

        // Every enemy alliance gives up its nations (AllianceModel.Surrender): the last one gone ends the match won.
        static void WinBySurrender(World world)
        {
            // Every alliance that is not human surrenders, iterating over a copy made by ToArray.
            // The return 0 is there because Eval needs a value.
            world.Eval(() => { foreach (var a in Shell.Instance.Game.GetAlliancesList().ToArray()) if (!a.IsHuman) a.Surrender(); return 0; });
        }

        static string unlocked;

        [Fact]
        public void TheTextsOnScreenComeFromTheLanguageFile()
        {
            using (var world = new World())
                Assert.Contains("Do_NewFirstStrike_/Status: " + Text("14_FS_lowArsenal") + "\n", world.Run("screen").Replace("\r", ""));
        }

        [Fact]
        public void AWonMatchCountsOutlivesARestartAndTheSecondWinAsUSAUnlocksRussia()
        {
            string folder = Frames.NewDataFolder();
            // Two matches run in the same folder. Before win n the stored wonUSA is n-1, which
            // shows the earlier win was saved. The handler's value stays null after win 1 and
            // becomes Russia after win 2.
            for (int win = 1; win <= 2; win++)
                using (var world = new World(folder))
                {
                    Assert.Equal(win - 1, world.Eval(() => UnlockManager.Instance.wonUSA));
                    world.Eval(() => { UnlockManager.Instance.UnlockEvent += (s, e) => unlocked = e.AllianceName.ToString(); return 0; });
                    world.Run(MatchTests.NewMatch);
                    WinBySurrender(world);
                    Assert.Equal(win == 2 ? "Russia" : null, world.Eval(() => unlocked));
                }
            using (var world = new World(folder))
            {
                // Three right swipes on the alliance select screen reach Russia, whose text now
                // shows there.
                string select = world.Run("click Do_Start_", "click Do_NewGame_", "click Do_SwipeR_", "click Do_SwipeR_", "click Do_SwipeR_", "screen");
                Assert.Contains("AllianceText: " + Text("russia") + "\n", select.Replace("\r", ""));
            }
        }

        [Fact]
        public void TheSelectScreenListsTheShownAlliancesMissionsWithThoseDoneAfterAWin()
        {
            using (var world = new World())
            {
                world.Run(MatchTests.NewMatch);
                WinBySurrender(world);
                // After one won USA match the select screen ticks the played and won missions and
                // leaves Mission3 and Mission5 open. One left swipe moves to an alliance without a
                // Mission2 line.
                string select = world.Run("click Do_Quit_", "click Do_Start_", "click Do_NewGame_", "screen").Replace("\r", "");
                Assert.Contains("Mission1: [x] " + Text("04_M_played") + "\n", select);
                Assert.Contains("Mission2: [x] " + Text("04_M_won") + "\n", select);
                Assert.Contains("Mission3: [ ] " + Text("04_M_winx2") + "\n", select);
                Assert.Contains("Mission5: [ ] " + Text("v13_04_HC_win") + "\n", select);
                Assert.Equal(new[] { true, true }, world.Eval(() => new[] { UnlockManager.Instance.CheckGoalFinish((int)GoalMissions.PLAYEDUSA), UnlockManager.Instance.CheckGoalFinish((int)GoalMissions.WONUSA) }));
                Assert.DoesNotContain("Mission2:", world.Run("click Do_SwipeL_", "screen"));
            }
        }

        // Steam is switched on at the start; Kazakhstan is unlocked as the newsletter signup does.
        [Fact]
        public void AWonKazakhstanMatchCountsAsAGameAndReachesTheSteamStats()
        {
            using (var world = new World())
            {
                world.Eval(() => UnlockManager.Instance.unlockedKazakhstan = true);
                // A left swipe from the first select screen picks Kazakhstan. NewMatch.Skip(2)
                // then carries on from the screen these clicks reached.
                world.Run("click Do_Start_", "click Do_NewGame_", "click Do_SwipeL_");
                world.Run(MatchTests.NewMatch.Skip(2).ToArray());
                WinBySurrender(world);
                // The single won match gives 1 for the Kazakhstan play count and 1 for each Steam
                // total.
                Assert.Equal(new[] { 1, 1, 1 }, world.Eval(() => new[] { UnlockManager.Instance.playedKasachstan, SteamStatsAndAchievements.Instance.m_play_total, SteamStatsAndAchievements.Instance.m_win_total }));
            }
        }

        [Fact]
        public void AWinAgainstEightEnemiesAndALookAtTheCreditsAreStored()
        {
            using (var world = new World())
            {
                // Nine alliances unlocked: two wins with each starting alliance and every continent conquered.
                world.Eval(() => { UnlockManager u = UnlockManager.Instance; u.wonUSA = u.wonWE = u.wonNK = 2; u.conqueredSouthAmerica = u.conqueredAfrica = u.conqueredOzeania = true; u.SaveState(); return 0; });
                // Opening the credits and going back sets lookedAtCredits. Five EnemiesUp clicks
                // bring the count to 8, so the win sets wonAgainstEight and leaves wonAgainstNine
                // at 0.
                world.Run("click Do_Start_", "click Do_Credits_", "click Do_Back_", "click Do_NewGame_");
                Assert.Contains("EnemiesText: 8", world.Run(Enumerable.Repeat("click Do_EnemiesUp_", 5).Concat(new[] { "screen" }).ToArray()));
                world.Run(MatchTests.NewMatch.Skip(2).ToArray());
                WinBySurrender(world);
                Assert.Equal(new[] { 1, 0, 1 }, world.Eval(() => new[] { PlayerPrefs.GetInt("wonAgainstEight"), PlayerPrefs.GetInt("wonAgainstNine"), PlayerPrefs.GetInt("lookedAtCredits") }));
            }
        }

        [Fact]
        public void AKeyTheLanguageFileLacksGivesTheCodesFallback()
        {
            // An unknown key gets the second argument back unchanged.
            Assert.Equal("fallback", LocalizationManager.getLocalizedString("no such key", "fallback"));
        }

        [Fact]
        public void LoadingTheLanguageUpdatesTheFontsAndTheLocalizedTextsAlreadyAwake()
        {
            // FirstLoad runs in a new AppDomain with the same base directory, so the language
            // loads there for the first time. Results come back through SetData and GetData, and
            // the domain is unloaded even when an assertion fails.
            AppDomain domain = AppDomain.CreateDomain("language", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.DoCallBack(FirstLoad);
                // The label shows the 14_locked text, the title is lowercased and the title's font
                // is switched to standardWhite.
                Assert.Equal(new[] { Text("14_locked"), "you won", "standardWhite" }, (string[])domain.GetData("shown"));
            }
            finally { AppDomain.Unload(domain); }
        }

        // No frame runs, so neither Start has set a text: only the language's first load does.
        static void FirstLoad()
        {
            // The font switcher, the title in oldWhite and the LocalizeThis label all exist before
            // the first getLocalizedString call. That call's load is the only thing that can
            // change their texts and fonts.
            FontSwitcher fonts = new GameObject("FontSwitcher").AddComponent<FontSwitcher>();
            fonts.standardWhite = new GameObject("standardWhite").AddComponent<tk2dFontData>();
            tk2dTextMesh title = new GameObject("Title").AddComponent<tk2dTextMesh>();
            title.font = new GameObject("oldWhite").AddComponent<tk2dFontData>();
            title.text = "YOU WON";
            tk2dTextMesh label = new GameObject("Label").AddComponent<tk2dTextMesh>();
            label.font = title.font;
            label.gameObject.AddComponent<LocalizeThis>().myID = "14_locked";
            LocalizationManager.getLocalizedString("14_ready", "---");
            AppDomain.CurrentDomain.SetData("shown", new[] { label.text, title.text, title.font.name });
        }
    }
}
