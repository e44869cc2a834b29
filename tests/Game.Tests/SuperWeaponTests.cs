/*
 * Plays the super weapons end to end. Each test builds a World and drives the game through Host
 * commands: clicks, keys, taps, waits and screen dumps. It reads or changes game state through
 * Eval lambdas that run inside the world's own AppDomain. The static helpers run there too, which
 * is why they return a value such as true or 0 even when only their side effect matters.
 * BuildAndUse is the common path: seed, unlock, choose two weapons so the one under test lands in
 * slot 1, research, build, aim and tap. Tests that hand one data folder to several Worlds in turn
 * carry a saved match from one to the next.
 */
using System.Linq;
using System.Reflection;
using AI;
using FirstStrike.Player;
using Models;
using Xunit;

namespace Game.Tests
{
    /// <summary>A super weapon is chosen, researched from the research screen, built and used on a target through the Host.</summary>
    public class SuperWeaponTests
    {
        /// <summary>
        /// Looks a nation up by its view name and returns its model; only usable inside an Eval,
        /// where the game's static state lives.
        /// </summary>
        static NationModel Nation(string name) { return NationView.GetNation(name).GetModel(); }

        // The computer alliances' choices (and whether they shoot a weapon down) are drawn from the game's random
        // numbers: seeded, a run plays the same way each time.
        internal static bool Seed()
        {
            // Two generators are seeded: Unity's global one and GameModel's private static
            // System.Random. The latter is replaced through reflection because it is not public.
            UnityEngine.Random.InitState(1);
            typeof(GameModel).GetField("_random", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(1));
            // The true result lets the call go through Eval, which needs a returned value.
            return true;
        }

        // Both branches the slot needs at level 5 (slot 0: all four), as finished research raises them.
        static bool RaiseBranches(int slot)
        {
            // The player alliance's tree is the one the research screen shows.
            TechTree tree = Shell.Instance.Game.GetPlayerAlliance().GetTechTree();
            // Slot 0 takes the SaveLoad helper. Every other slot takes the loop, whose five rounds
            // of UpdateResearch on MISSILE and NATION give the two branches five updates each.
            if (slot == 0) SaveLoad.testRandom();
            else for (int i = 0; i < 5; i++) { tree.UpdateResearch(TechTree.Branches.MISSILE); tree.UpdateResearch(TechTree.Branches.NATION); }
            return true;
        }

        /// <summary>
        /// Distance from the nation to the nearest nation of its own alliance that holds at least
        /// one cruise missile; the nation itself counts if it holds one, giving 0. With holders at
        /// distances 3 and 7 the result is 3. With no holder, DefaultIfEmpty makes it 1000, so such
        /// a nation ranks as far.
        /// </summary>
        static float ToInterceptors(NationModel n)
        {
            return n.Alliance.Nations.Where(o => o.NumWeaponsOfType(Weapon.WeaponType.Cruise) > 0).Select(o => (o.Position - n.Position).magnitude).DefaultIfEmpty(1000f).Min();
        }

        // The computer nation farthest from its alliance's cruise missiles, which shoot weapons down (or the given
        // nation), turned into view as PlayerView turns the camera; returns its name and health.
        static string Aim(string name)
        {
            // An empty name picks, among the nations of every computer alliance, the one with the
            // largest ToInterceptors value. On a tie, OrderByDescending keeps list order, so the
            // earlier nation wins. First throws if there is no computer nation.
            NationModel n = name.Length > 0 ? Nation(name) : Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI).SelectMany(a => a.Nations)
                .OrderByDescending(m => ToInterceptors(m)).First();
            // The globe turns to the chosen nation before the taps that follow.
            OrbitLocations.Instance.RotateTo(n.Position);
            // Callers split this "name:health" string on ':'. Part 0 is the name they tap; part 1
            // is the health Describe later compares against.
            return n.NationName + ":" + n.Health;
        }

        // A computer nation fires an ICBM at the nation, as its rocket base fires.
        static bool FireAt(string name)
        {
            // The shooter is the first nation of the first computer alliance in the list.
            NationModel from = Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI).Nations[0];
            // The target is looked up twice, once for its position and once as the target nation;
            // the launch request's own bool result is returned.
            return from.View.RequestRocketLaunch(Nation(name).Position, false, Weapon.WeaponType.ICBM, from, Nation(name));
        }

        /// <summary>
        /// Reads a slot's state from a screen dump.
        /// </summary>
        static string Status(string screen, int slot)
        {
            // It takes the first line that mentions the slot's status path and keeps the text
            // between the first and second ':', trimmed. A line ending ".../Status: ready" yields
            // "ready". First throws if the dump has no such line, which makes a missing slot fail
            // the test.
            return screen.Split('\n').First(l => l.Contains("Do_NewSuperWeapon" + slot + "_/Status")).Split(':')[1].Trim();
        }

        // Chooses the weapon (after another one, so that it takes slot 1), starts the match, researches and builds
        // it through the HUD, picks it and taps the target: returns the target's name and health before.
        static string BuildAndUse(World world, SuperWeaponTypes type)
        {
            // Seeded before the menus, so the computer alliances' draws at the start repeat from
            // run to run.
            world.Eval(() => Seed());
            // Sets every public field of UnlockManager whose name starts with "unlocked" to true.
            // All is only there to run the setter for each field; the lambda always returns true.
            world.Eval(() => typeof(UnlockManager).GetFields().Where(f => f.Name.StartsWith("unlocked")).All(f => { f.SetValue(UnlockManager.Instance, true); return true; }));
            // Another weapon is chosen first so the one under test takes slot 1. For the trident
            // that first pick is the stealth bomber, so the two choices differ.
            world.Run("click Do_Start_", "click Do_NewGame_", "click Do_ChooseWeapon_" + (type == SuperWeaponTypes.TRIDENT ? "STEALTHBOMBER" : "TRIDENT"),
                "click Do_ChooseWeapon_" + type, "click Do_StartGame_", "wait 3");
            // Raises the branches slot 1 needs, matching where the weapon under test sits.
            world.Eval(s => RaiseBranches(s), 1);
            // The 61-second wait matches the research time the trident test also waits. The build
            // wait is the type's TIME_TO_BUILD_SUPERWEAPON entry plus one second, read inside the
            // world. For a build time of 120 the command becomes "wait 121".
            world.Run("key R", "click Do_ResearchSuperWeapon_1", "wait 61", "click Do_NewSuperWeapon1_", "wait " + (world.Eval(t => AISettings.TIME_TO_BUILD_SUPERWEAPON[t], type) + 1));
            Assert.Equal("ready", Status(world.Run("screen"), 1));
            // The iron dome goes to USA_Texas, the nation its tests then attack with FireAt. Every
            // other weapon goes to the computer nation Aim picks.
            string target = world.Eval(n => Aim(n), type == SuperWeaponTypes.IRONDOME ? "USA_Texas" : "");
            // Clicking the ready slot picks the weapon; the two-second wait comes before any tap.
            world.Run("click Do_NewSuperWeapon1_", "wait 2");
            // The trident gets three taps on the target and every other weapon one, one second
            // apart.
            for (int i = type == SuperWeaponTypes.TRIDENT ? 3 : 1; i > 0; i--) world.Run("tap " + target.Split(':')[0], "wait 1");
            return target;
        }

        // The target after the strike: owner, state, whether it lost health, is burning, an EMP field stands, the
        // satellite's shots and the state of the player's weapon.
        static string Describe(string target)
        {
            // The health before the strike comes back out of the "name:health" string BuildAndUse
            // returned.
            NationModel n = Nation(target.Split(':')[0]);
            // With no satellite list or an empty one, sat stays null and shots prints -1.
            Satellite sat = Satellite.SatelliteList == null ? null : Satellite.SatelliteList.Values.FirstOrDefault();
            // An owner of "-" means the nation has no alliance. "damaged" is true only if health
            // fell below the recorded value. "weapon" is the state of the player's slot 1 weapon,
            // the slot BuildAndUse fills.
            return string.Format("owner={0} state={1} damaged={2} burning={3} field={4} shots={5} weapon={6}",
                n.Alliance == null ? "-" : n.Alliance.Name.ToString(), n.CurrentState, n.Health < int.Parse(target.Split(':')[1]), n.isBurning,
                UnityEngine.Object.FindObjectOfType<EMPField>() != null, sat != null ? sat.timesShot : -1,
                Shell.Instance.Game.GetPlayerAlliance().GetTechTree().SuperWeapons[PlayerSelection.Instance.ChosenWeapons[1]].WeaponState);
        }

        /// <summary>
        /// Walks slot 0 through every status the HUD shows: locked, not researched, researching,
        /// ready to build, building, ready. It then checks that the trident fires only on its third
        /// tap after a pick.
        /// </summary>
        [Fact]
        public void TheTridentIsResearchedBuiltThroughTheHudAndFiredAtThreeTapsOnAnEnemy()
        {
            using (var world = new World())
            {
                world.Eval(() => Seed());
                world.Run(MatchTests.NewMatch);
                // At the start slot 0 is locked, and the research screen offers no button for it.
                Assert.Equal("locked", Status(world.Run("screen"), 0));
                Assert.DoesNotContain("Do_ResearchSuperWeapon_0", world.Run("key R", "screen"));
                world.Eval(s => RaiseBranches(s), 0);
                // Escape closes the research screen before the dump, so the HUD status line is
                // read.
                Assert.Equal("not researched", Status(world.Run("key Escape", "screen"), 0));
                world.Run("key R", "click Do_ResearchSuperWeapon_0");
                Assert.Equal("researching", Status(world.Run("screen"), 0));
                // While research runs, the screen no longer offers to start it again.
                Assert.DoesNotContain("Do_ResearchSuperWeapon_0", world.Run("key R", "screen"));
                world.Run("key Escape", "wait 61");
                Assert.Equal("ready to build", Status(world.Run("screen"), 0));
                world.Run("click Do_NewSuperWeapon0_");
                Assert.Equal("building", Status(world.Run("screen"), 0));
                world.Run("wait 121");
                Assert.Equal("ready", Status(world.Run("screen"), 0));

                string target = world.Eval(n => Aim(n), "");
                // Two taps after the first pick, short of the three the trident needs.
                world.Run("click Do_NewSuperWeapon0_", "wait 2", "tap " + target.Split(':')[0], "wait 1", "tap " + target.Split(':')[0], "wait 1");
                // Aborted and picked again, the trident counts its targets from the first again.
                world.Run("key Escape", "click Do_NewSuperWeapon0_", "wait 2", "tap " + target.Split(':')[0], "wait 1", "tap " + target.Split(':')[0], "wait 1");
                // After two taps, then a new pick and two more taps, nothing has fired. The count
                // restarted on the new pick; otherwise the fourth tap would have launched.
                Assert.Equal(0, world.Eval(() => UnityEngine.Object.FindObjectsOfType<TridentRocket>().Length));
                world.Run("tap " + target.Split(':')[0], "wait 1");
                // The third tap after the latest pick launches one TridentRocket.
                Assert.Equal(1, world.Eval(() => UnityEngine.Object.FindObjectsOfType<TridentRocket>().Length));
                // Once fired, the slot drops back to "ready to build".
                Assert.Equal("ready to build", Status(world.Run("screen"), 0));
                world.Run("wait 20");
                Assert.Contains("damaged=True", world.Eval(t => Describe(t), target));
            }
        }

        // Australia's trident at New Zealand, whose only neighbour is Australia's own: no decoy nation is found,
        // yet all six missiles fly and land.
        [Fact]
        public void ATridentWithNoDecoyNationsFiresAllItsMissiles()
        {
            using (var world = new World())
            {
                world.Eval(() => Seed());
                world.Eval(() => typeof(UnlockManager).GetFields().Where(f => f.Name.StartsWith("unlocked")).All(f => { f.SetValue(UnlockManager.Instance, true); return true; }));
                // Four left swipes move the nation choice to the alliance the comment above names.
                world.Run("click Do_Start_", "click Do_NewGame_", "click Do_SwipeL_", "click Do_SwipeL_", "click Do_SwipeL_", "click Do_SwipeL_");
                // The first two steps of NewMatch, Start and New Game, were already clicked above.
                world.Run(MatchTests.NewMatch.Skip(2).ToArray());
                world.Eval(s => RaiseBranches(s), 0);
                // The same research, build and wait steps BuildAndUse runs, here for slot 0 and
                // the fixed research and build waits.
                world.Run("key R", "click Do_ResearchSuperWeapon_0", "key Escape", "wait 61", "click Do_NewSuperWeapon0_", "wait 121");
                world.Eval(n => Aim(n), "OZ_NewZealand");
                world.Run("click Do_NewSuperWeapon0_", "wait 2", "tap OZ_NewZealand", "wait 1", "tap OZ_NewZealand", "wait 1", "tap OZ_NewZealand", "wait 1");
                // The six missiles are counted one second after the third tap, while all are still
                // in flight.
                Assert.Equal(6, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Length));
                world.Run("wait 20");
                // After 20 more seconds none remain, so each one that flew also landed.
                Assert.Equal(0, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Length));
            }
        }

        // After a full burst the satellite's laser cools down: using it again meanwhile fires no shot, afterwards a new burst.
        [Fact]
        public void TheSatelliteFiresNoShotDuringItsCooldown()
        {
            using (var world = new World())
            {
                // Uses the satellite once; it sits in slot 1.
                BuildAndUse(world, SuperWeaponTypes.SATELLITE);
                // A burst, a 12-second wait, then two further uses within three seconds, which
                // fall during the cooldown.
                world.Run("wait 3", "click Do_NewSuperWeapon1_", "wait 12", "click Do_NewSuperWeapon1_", "wait 1", "click Do_NewSuperWeapon1_", "wait 2");
                // timesShot still equals nrOfShots, so the uses during the cooldown added no shot.
                Assert.Equal(Satellite.nrOfShots, world.Eval(() => Satellite.SatelliteList.Values.First().timesShot));
                world.Run("wait 30", "click Do_NewSuperWeapon1_", "wait 2");
                // Thirty seconds later a new use starts another burst, and the count moves off
                // nrOfShots.
                Assert.NotEqual(Satellite.nrOfShots, world.Eval(() => Satellite.SatelliteList.Values.First().timesShot));
            }
        }

        // A satellite shot down (two hits, as interceptors make) stays among the rocket map's aircraft, which the
        // stop of the game resets after the lost alliance is gone.
        [Fact]
        public void AMatchIsLostAfterThePlayersSatelliteWasUsedAndShotDown()
        {
            using (var world = new World())
            {
                BuildAndUse(world, SuperWeaponTypes.SATELLITE);
                world.Run("wait 3", "click Do_NewSuperWeapon1_", "wait 12");
                // Two GotHit calls shoot the satellite down. Then every player nation takes 100
                // damage, iterated over a copy so changes to the alliance's list during the loop
                // can't break the enumeration.
                world.Eval(() => { Satellite.SatelliteList.Values.First().GotHit(); Satellite.SatelliteList.Values.First().GotHit();
                    foreach (var n in Shell.Instance.Game.GetPlayerAlliance().Nations.ToArray()) n.ReceiveDamage(100); return 0; });
                // Three seconds on, the dump shows the lost result.
                Assert.Contains("ResultText: you lost", world.Run("wait 3", "screen"));
            }
        }

        /// <summary>
        /// Research begins before NewMatch's last step, so the match starts while it runs.
        /// </summary>
        [Fact]
        public void AResearchStartedAsTheMatchStartsFinishesAndClosesItsProgressBar()
        {
            using (var world = new World())
            {
                // Every step of NewMatch except the last.
                world.Run(MatchTests.NewMatch.Take(MatchTests.NewMatch.Length - 1).ToArray());
                world.Eval(s => RaiseBranches(s), 0);
                world.Run("key R", "click Do_ResearchSuperWeapon_0", "key Escape", "wait 61");
                Assert.Equal("ready to build", Status(world.Run("screen"), 0));
                // The slot-0 controller no longer reports progress after the research finished.
                Assert.False(world.Eval(() => UnityEngine.Object.FindObjectsOfType<SuperWeaponController>().First(c => c.SlotInt == 0).InProgress));
            }
        }

        /// <summary>
        /// The 12-second and 10-second checks bracket the twenty seconds in the name: destruction
        /// comes after 12 seconds and within 22 seconds of the hit.
        /// </summary>
        [Fact]
        public void ASiloBurnSpreadingToTwoNeighboursDestroysTheNationAfterTwentySeconds()
        {
            using (var world = new World())
            {
                world.Eval(() => Seed());
                world.Run(MatchTests.NewMatch);
                // California builds its first build option; the 9-second wait lets that build
                // finish before the hit.
                world.Run("tap USA_California", "click SelectBuild_", "click BuildRequest1", "wait 9");
                // Its two rockets pick both neighbours, Texas and British Columbia, to burn next.
                world.Eval(() => { Nation("USA_California").SiloBurnerHit(1, 1, Nation("AF_SouthAfrika").View, false); return true; });
                world.Run("wait 12");
                // Twelve seconds after the hit the nation still stands.
                Assert.False(world.Eval(() => Nation("USA_California").WasDestroyed));
                world.Run("wait 10");
                Assert.True(world.Eval(() => Nation("USA_California").WasDestroyed));
            }
        }

        [Fact]
        public void ACapitalTakenBackShowsTheSuperWeaponsStatesInsteadOfBlocked()
        {
            using (var world = new World())
            {
                world.Run(MatchTests.NewMatch);
                world.Eval(s => RaiseBranches(s), 1);
                // Damage equal to British Columbia's full health; after that, slot 1 shows
                // "blocked".
                world.Eval(() => { Nation("USA_British_Columbia").ReceiveDamage(Nation("USA_British_Columbia").Health); return true; });
                Assert.Equal("blocked", Status(world.Run("screen"), 1));
                // California expands into British Columbia; the 76-second wait lets the takeover
                // finish.
                world.Run("tap USA_California", "click SelectExpand_", "tap USA_British_Columbia", "wait 76");
                string screen = world.Run("screen");
                // With the capital back, slot 0 shows its real state. Slot 0 was never raised, so
                // it stays locked, while slot 1, whose branches were raised, is merely not
                // researched.
                Assert.Equal("locked", Status(screen, 0));
                Assert.Equal("not researched", Status(screen, 1));
            }
        }

        [Fact]
        public void AnArsenalThrowerSavedAfterItsFirstMissileLandedFiresTheRestAfterAContinue()
        {
            // One folder shared by the three Worlds below, so each reads what the one before it
            // saved.
            string folder = Frames.NewDataFolder();
            int missiles;
            using (var world = new World(folder))
            {
                BuildAndUse(world, SuperWeaponTypes.ARSENALTHROWER);
                world.Run("wait 5");
                // The count five seconds after use is kept for the next world to compare against.
                missiles = world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Length);
                // Pausing, then disposing the World, leaves the save in the shared folder.
                world.Run("click UICamera/Menuswitcher/Game_2a/Do_Pause_", "wait 0.1");
            }
            using (var world = new World(folder))
            {
                // The missiles in flight are not doubled; saved again once the last one flies, the launcher still goes.
                world.Run("click Do_Start_", "click Do_Continue_", "wait 0.1");
                // Right after Continue the same number of missiles exists, so loading did not add
                // copies.
                Assert.Equal(missiles, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Length));
                world.Run("wait 3", "click UICamera/Menuswitcher/Game_2a/Do_Pause_", "wait 0.1");
            }
            using (var world = new World(folder))
            {
                world.Run("click Do_Start_", "click Do_Continue_", "wait 20");
                // Twenty seconds after the second Continue the thrower is gone.
                Assert.Equal(0, world.Eval(() => UnityEngine.Object.FindObjectsOfType<ArsenalThrower>().Length));
            }
        }

        [Fact]
        public void ASiloRocketCarriesOneSetOfMissilesAndIsGoneOnceTheyLandAfterAContinue()
        {
            string folder = Frames.NewDataFolder();
            using (var world = new World(folder))
            {
                BuildAndUse(world, SuperWeaponTypes.SILOROCKET);
                // Right after use, exactly five SILOMISSILE missiles exist.
                Assert.Equal(5, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Count(m => m.weaponType == Weapon.WeaponType.SILOMISSILE)));
                // Saved 7.5 seconds after use, while the missiles fly.
                world.Run("wait 7.5", "click UICamera/Menuswitcher/Game_2a/Do_Pause_", "wait 0.1");
            }
            using (var world = new World(folder))
            {
                // The missiles in flight fly on, none sits on the rocket, which is gone once they land.
                world.Run("click Do_Start_", "click Do_Continue_", "wait 0.1");
                // After loading, no missile has a SiloBurner above it in the hierarchy, so none
                // rides on the rocket.
                Assert.Equal(0, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Count(m => m.GetComponentInParent<SiloBurner>() != null)));
                // All five are still there, counted once each.
                Assert.Equal(5, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Missile>().Length));
                world.Run("wait 15");
                // Fifteen seconds later no SiloBurner remains, since it goes once its missiles
                // land.
                Assert.Equal(0, world.Eval(() => UnityEngine.Object.FindObjectsOfType<SiloBurner>().Length));
            }
        }

        [Fact]
        public void AStealthBomberFacesTheWayItFliesOnItsWayHome()
        {
            using (var world = new World())
            {
                // Five seconds after use the bomber is on its way home.
                BuildAndUse(world, SuperWeaponTypes.STEALTHBOMBER);
                world.Run("wait 5");
                Assert.True(world.Eval(() =>
                {
                    // The moving transform is the bomber's thebomber child, not the StealthBomber
                    // object itself.
                    UnityEngine.Transform bomber = UnityEngine.Object.FindObjectOfType<StealthBomber>().thebomber;
                    UnityEngine.Vector3 from = bomber.position;
                    UnityEngine.EngineLoop.RunFrame();
                    // A positive dot product between one frame's movement and the forward axis
                    // means it moves the way it faces.
                    return UnityEngine.Vector3.Dot(bomber.position - from, bomber.forward) > 0;
                }));
            }
        }

        [Fact]
        public void AnIronDomeQueuesAnEnemyBomberOnceAndKeepsTheHealthOfAQueuedRocketAfterAContinue()
        {
            string folder = Frames.NewDataFolder();
            using (var world = new World(folder))
            {
                // The dome stands on USA_Texas, as BuildAndUse aims it.
                BuildAndUse(world, SuperWeaponTypes.IRONDOME);
                // An enemy alliance with the bomber in its first slot sends it at the dome's nation; the bomber joins
                // its weapons where the random draw at the start did not give it.
                world.Eval(() =>
                {
                    // The first computer alliance in the list is the enemy.
                    AllianceModel enemy = Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI);
                    // The bomber is added with its own TechTreeSuperWeapon only if the draw at the
                    // start did not give it one, so the Add never meets a duplicate key.
                    if (!enemy.GetTechTree().SuperWeapons.ContainsKey(SuperWeaponTypes.STEALTHBOMBER))
                        enemy.GetTechTree().SuperWeapons.Add(SuperWeaponTypes.STEALTHBOMBER, new TechTreeSuperWeapon(SuperWeaponTypes.STEALTHBOMBER, enemy.GetTechTree(), 0));
                    // Researched into slot 0 before the build request, so the enemy can field it.
                    enemy.SuperWeaponManager.ResearchSuperWeapon(0, SuperWeaponTypes.STEALTHBOMBER);
                    SuperWeaponBaseBuilder.Instance.RequestSuperWeapon(SuperWeaponTypes.STEALTHBOMBER, Nation("USA_Texas").Position, Nation("USA_Texas"), enemy);
                    return true;
                });
                // Samples the queue every 0.25 seconds for ten seconds and keeps the largest size
                // seen.
                int most = 0;
                for (int i = 0; i < 40; i++)
                {
                    world.Run("wait 0.25");
                    most = System.Math.Max(most, world.Eval(() => UnityEngine.Object.FindObjectOfType<IronDome>().targetQueue.Count));
                }
                // A peak of 1 means the bomber was queued, and never queued twice.
                Assert.Equal(1, most);
                // A rocket is sent at Texas while the dome still works, so something is queued
                // when the save is made.
                world.Eval(t => FireAt(t), "USA_Texas");
                // Saved 9.5 seconds after launch.
                world.Run("wait 9.5", "click UICamera/Menuswitcher/Game_2a/Do_Pause_", "wait 0.1");
            }
            using (var world = new World(folder))
            {
                world.Run("click Do_Start_", "click Do_Continue_");
                // After loading, the queue holds one target whose health reads 1.
                Assert.Equal("1", world.Eval(() => string.Join(",", UnityEngine.Object.FindObjectOfType<IronDome>().targetQueue.Select(t => t.theHealth))));
            }
        }

        [Fact]
        public void AnIronDomeFiresOneVolleyAtEachOfTwoRocketsComingOneAfterTheOther()
        {
            using (var world = new World())
            {
                // The dome stands on USA_Texas, where both rockets go.
                BuildAndUse(world, SuperWeaponTypes.IRONDOME);
                world.Eval(t => FireAt(t), "USA_Texas");
                // The second rocket leaves 0.7 seconds after the first, so the dome deals with
                // them one after the other.
                world.Run("wait 0.7");
                world.Eval(t => FireAt(t), "USA_Texas");
                // Each of the two domes fires health + 1 = 2 interceptors at each rocket.
                Assert.Equal(8, world.Eval(() =>
                {
                    // A HashSet holds each interceptor once across frames, even after it is gone.
                    // Over 600 frames this counts distinct rockets fired, not the number alive at
                    // one moment.
                    var fired = new System.Collections.Generic.HashSet<Rocket_Intercept_Crazy>();
                    for (int i = 0; i < 600; i++) { UnityEngine.EngineLoop.RunFrame(); fired.UnionWith(UnityEngine.Object.FindObjectsOfType<Rocket_Intercept_Crazy>()); }
                    return fired.Count;
                }));
            }
        }

        /// <summary>
        /// Each row gives the weapon, the seconds to wait after use, and the space-separated tokens
        /// the Describe line must contain.
        /// </summary>
        [Theory]
        [InlineData(SuperWeaponTypes.TSAR, 20, "owner=- damaged=True")]
        [InlineData(SuperWeaponTypes.STEALTHBOMBER, 45, "damaged=True weapon=CanUse")]
        [InlineData(SuperWeaponTypes.COBALT, 20, "state=cobalt")]
        [InlineData(SuperWeaponTypes.IRONDOME, 12, "owner=USA state=active damaged=False")]
        [InlineData(SuperWeaponTypes.INFILTRATORS, 25, "owner=USA")]
        [InlineData(SuperWeaponTypes.SATELLITE, 12, "shots=10")]
        [InlineData(SuperWeaponTypes.HYPERSONIC, 20, "damaged=True")]
        [InlineData(SuperWeaponTypes.EMP, 20, "field=True")]
        [InlineData(SuperWeaponTypes.TRIDENT, 20, "damaged=True")]
        [InlineData(SuperWeaponTypes.DIRTYROCKET, 20, "owner=- state=dirtybomb")]
        [InlineData(SuperWeaponTypes.SILOROCKET, 12, "burning=True")]
        [InlineData(SuperWeaponTypes.ARSENALTHROWER, 20, "owner=- damaged=True")]
        public void EachSuperWeaponIsBuiltUsedAndDoesItsEffect(SuperWeaponTypes type, int seconds, string effect)
        {
            using (var world = new World())
            {
                string target = BuildAndUse(world, type);
                if (type == SuperWeaponTypes.IRONDOME)
                    world.Eval(t => FireAt(t), "USA_Texas");
                if (type == SuperWeaponTypes.SILOROCKET)
                    // The silo burns only while it holds rockets: two ICBMs, which it can't fire at the incoming missiles.
                    world.Eval(t => { Nation(t).Arsenal.AddWeapon(Weapon.WeaponType.ICBM); Nation(t).Arsenal.AddWeapon(Weapon.WeaponType.ICBM); return true; }, target.Split(':')[0]);
                if (type == SuperWeaponTypes.SATELLITE)
                    world.Run("wait 3", "click Do_NewSuperWeapon1_");
                world.Run("wait " + seconds);
                string described = world.Eval(t => Describe(t), target);
                // Each token is checked on its own, so the order of tokens in a row does not
                // matter; "owner=- damaged=True" passes wherever the two appear in the line.
                Assert.All(effect.Split(' '), e => Assert.Contains(e, described));
                // Contamination is recognised by a DestroyTimed object whose name starts with
                // cobaltGroundSound.
                if (type == SuperWeaponTypes.DIRTYROCKET) // the contamination sound it leaves on the ground outlasts the other effects
                    Assert.True(world.Eval(() => UnityEngine.Object.FindObjectsOfType<DestroyTimed>().Any(d => d.name.StartsWith("cobaltGroundSound"))));
            }
        }
    }
}
