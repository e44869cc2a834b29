/*
 * Builds the player's side of the scene. PlayerControl puts a PlayerView on the player object with
 * its aiming markers, disabled target spheres and the radial command buttons. Ui builds a separate
 * UI root with its own camera, the HUD buttons and, under a Menuswitcher, one inactive screen per
 * MainMenus value holding its buttons, texts and screen scripts. Controls adds the key remapping
 * rows to a given screen. Button names such as Do_Start_ are what Player finds by path and lists
 * on screen, while labels are the shown text; most helpers return what they make so callers can
 * assign it to the field that needs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using NAP;
using UnityEngine;

namespace Host
{
    // The player's controls: Player1Control with its markers and radial buttons, the HUD and the menus.
    public static partial class Scene
    {
        static PlayerView PlayerControl(GameObject go, LookUpTextureColor lookup, Renderer fog, FirstStrikeGlobe fsg, SoundMachine sm, GameObject radial)
        {
            PlayerView v = go.AddComponent<PlayerView>();
            go.AddComponent<HumanPlayerController>();
            // The mask takes the selector layer plus layer 0, e.g. if SelectorLayer were 8 it
            // would be 256 | 1 = 257.
            v.RaycastLayerMask = (1 << SelectorLayer) | 1;
            v.playermats = Mat("player", Color.white);
            // The finger marker carries the Targeting, denied and nothing clips; the first-strike
            // and super markers carry their own, each added under its clip name.
            v.fingeranimation = Marker(go, "FingerMarker", "Targeting", "denied", "nothing");
            v.fingeranimator = v.fingeranimation.transform;
            v.attacksphere = TargetSphere(v.fingeranimation.gameObject);
            v.firststrikeanimation = Marker(go, "FirstStrikeMarker", "firststrike", "nothing2");
            v.firststrikesphere = TargetSphere(v.firststrikeanimation.gameObject);
            // Three super markers, SuperMarker1 to SuperMarker3, each given its own target sphere
            // below.
            v.superanimations = Enumerable.Range(1, 3).Select(i => Marker(go, "SuperMarker" + i, "superattack", "nothing4")).ToArray();
            v.supersphere = TargetSphere(v.superanimations[0].gameObject);
            v.supersphere2 = TargetSphere(v.superanimations[1].gameObject);
            v.supersphere3 = TargetSphere(v.superanimations[2].gameObject);
            v.colorLook = lookup;
            v.fogofwarmesh = fog;
            v.firstStrikeGlobe = fsg;
            v.sm = sm;

            // The radial menu's buttons are named after the PlayerView methods they call (OnTK2DClick).
            var buttons = new List<tk2dUIItem>();
            // Seven pairs of method name and label; the loop steps two at a time, so the array
            // must stay even.
            string[] commands = { "SelectAttack_", "attack", "SelectDefend_", "defend", "SelectBuild_", "build", "SelectExpand_", "expand",
                "SelectDestroy_", "disarm", "SelectResearch_", "research", "AbortCommand_", "abort" };
            for (int i = 0; i < commands.Length; i += 2) buttons.Add(Button(radial, commands[i], commands[i + 1]));
            string[] types = { "cruise", "irbm", "icbm" };
            // Six request buttons: BuildRequest1 to 3 labelled "build cruise", "build irbm" and
            // "build icbm", and DestroyRequest1 to 3 labelled "disarm" with the same types, each
            // with an Upgrade sprite.
            foreach (string request in new[] { "BuildRequest", "DestroyRequest" })
                for (int level = 1; level <= 3; level++)
                {
                    tk2dUIItem b = Button(radial, request + level, (request == "BuildRequest" ? "build " : "disarm ") + types[level - 1]);
                    Sprite(b.gameObject, "Upgrade");
                    buttons.Add(b);
                }
            // wiredButtons holds all 13, the seven commands first.
            v.wiredButtons = buttons.ToArray();
            return v;
        }

        // An aiming marker: a legacy Animation with the clips PlayerView plays, short enough to have
        // ended when a tap's release comes a frame after its press.
        static Animation Marker(GameObject parent, string name, params string[] clips)
        {
            Animation a = Child(parent, name).AddComponent<Animation>();
            foreach (string clip in clips) a.AddClip(Clip(clip, 0.03f), clip);
            return a;
        }

        static Collider TargetSphere(GameObject parent)
        {
            // Spheres are tagged "atkcom", radius 2, and start disabled so they catch no raycasts
            // until enabled.
            Collider c = Child(parent, "Sphere", tag: "atkcom").AddComponent<SphereCollider>();
            c.radius = 2f;
            c.enabled = false;
            return c;
        }

        // A HUD button: Button, Lock and Status below it and a ProgressbarMenu (HUDButton.Awake).
        static T HudButton<T>(GameObject hud, string name, string label) where T : HUDButton
        {
            tk2dUIItem item = Button(hud, name, label);
            GameObject go = item.gameObject;
            // The HUD script goes on the button object itself, next to its tk2dUIItem.
            T b = go.AddComponent<T>();
            Sprite(go, "Button");
            Sprite(go, "Lock");
            Text(go, "Status");
            ProgressbarMenu bar = Child(go, "Progressbar").AddComponent<ProgressbarMenu>();
            bar.back = Bar(bar.gameObject, "Back", 100f);
            bar.front = Bar(bar.gameObject, "Front", 100f);
            return b;
        }

        static Camera Ui(GameObject ui, out Menuswitcher menus, out HighlightController highlight)
        {
            // The UI root sits 10000 units below the origin with its own camera, which HUD and
            // NAPIcons take as GUICam.
            ui.transform.position = new Vector3(0f, -10000f, 0f);
            Camera cam = ui.AddComponent<Camera>();

            GameObject hud = Child(ui, "HUD");
            hud.AddComponent<HUD>().GUICam = cam;
            FirstStrikeController fs = HudButton<FirstStrikeController>(hud, "Do_NewFirstStrike_", "first strike");
            fs.minirockets = new tk2dSprite[9];
            GameObject minis = Child(fs.gameObject, "Minirockets");
            for (int i = 1; i <= 9; i++) Sprite(minis, "Rocket" + i);
            highlight = HudButton<HighlightController>(hud, "Do_NewHighlight_", "scan");
            highlight.BurnMaterial = Mat("burn", Color.red);
            // Two super weapon buttons, bound to SLOT_0 and SLOT_1.
            HudButton<SuperWeaponController>(hud, "Do_NewSuperWeapon0_", "super weapon 1")._slot = SuperWeaponController.SWSlots.SLOT_0;
            HudButton<SuperWeaponController>(hud, "Do_NewSuperWeapon1_", "super weapon 2")._slot = SuperWeaponController.SWSlots.SLOT_1;
            HudButton<NAPController>(hud, "Do_NewNAP_", "pacts");
            NAPIcons icons = Child(hud, "NAPIcons").AddComponent<NAPIcons>();
            icons.GUICam = cam;
            // NAPDot template: a sprite with a Line sprite child that NAPDot holds.
            GameObject dot = Prefab("NAPDot");
            dot.AddComponent<tk2dSprite>();
            dot.AddComponent<NAPDot>().line = Sprite(dot, "Line");
            icons.dotPrefab = Template(dot);
            Tutorial tutorial = Child(ui, "Tutorial").AddComponent<Tutorial>();
            tutorial.hinttext = Text(tutorial.gameObject, "Hint");
            GameObject logo = Child(ui, "Logo");
            // The logo plays a three-second clip.
            logo.AddComponent<Animation>().clip = Clip("logo", 3f);
            Child(logo, "LogoContent").AddComponent<tk2dSprite>();
            logo.AddComponent<LogoController>();
            GameObject spawner = Child(ui, "NAPSpawnHelper");
            // This progress view is built on a fresh prefab and templated; the diplomacy screen
            // builds a live one further down.
            spawner.AddComponent<NAPSpawnHelper>().progressView = Template(ProgressView(Prefab("NAPRequestProgressView")).gameObject);

            GameObject ms = Child(ui, "Menuswitcher");
            menus = ms.AddComponent<Menuswitcher>();
            // The pacts HUD button is found by name right after HudButton made it, and its clicks
            // are sent to the Menuswitcher's Do_Diplomacy.
            tk2dUIItem pacts = hud.transform.Find("Do_NewNAP_").GetComponent<tk2dUIItem>();
            pacts.sendMessageTarget = ms;
            pacts.SendMessageOnClickMethodName = "Do_Diplomacy";
            menus.alerttext = Text(ms, "AlertText");
            // Screens follow MainMenus: title, start, credits and select, then game, pause,
            // research, diplomacy and results.
            MenuScreen(ms, Menuswitcher.MainMenus.Title_1a, "Do_Start_", "start");
            MenuScreen(ms, Menuswitcher.MainMenus.Start_1b, "Do_NewGame_", "new game", "Do_Continue_", "continue", "Do_Credits_", "credits");
            GameObject s = MenuScreen(ms, Menuswitcher.MainMenus.Credits_1c, "Do_Back_", "back");
            TextCreditsBuilder credits = Child(s, "Credits").AddComponent<TextCreditsBuilder>();
            credits.rotater = credits.gameObject.AddComponent<CreditsRotate>();
            // The credits rotator starts disabled; lines come from the CreditLine and
            // CreditLineWhite templates, with steps of 5 and 10.
            credits.rotater.enabled = false;
            credits.textMaster = CreditLine("CreditLine");
            credits.textMasterWhite = CreditLine("CreditLineWhite");
            credits.credits = new[] { "credits", "", "the scripts", "the engine stand-in", "the host" };
            credits.rotationstep = 5f;
            credits.breakstep = 10f;
            menus.credits = credits;

            // The select screen: arrow, enemy count and hardcore buttons, its alliance and enemy
            // texts and five mission texts.
            s = MenuScreen(ms, Menuswitcher.MainMenus.Select_1d, "Do_SwipeL_", "<", "Do_SwipeR_", ">", "Do_EnemiesDown_", "-", "Do_EnemiesUp_", "+", "Do_Hardcore_", "hardcore");
            menus.alliancetext = Text(s, "AllianceText");
            menus.enemiestext = Text(s, "EnemiesText");
            menus.missiontexts = Enumerable.Range(1, 5).Select(i => Text(s, "Mission" + i)).ToArray();
            // One choose button per super weapon type except NONE, named Do_ChooseWeapon_ plus the
            // enum name and labelled with it in lower case.
            foreach (SuperWeaponTypes type in Enum.GetValues(typeof(SuperWeaponTypes)))
                if (type != SuperWeaponTypes.NONE) Button(s, "Do_ChooseWeapon_" + type, type.ToString().ToLower());
            SuperWeaponScreen weapons = Child(s, "SuperWeaponScreen").AddComponent<SuperWeaponScreen>();
            // The weapon screen gets paired parts numbered 1 and 2, six tree sprites and eight
            // lines.
            weapons.weaponName = new[] { Text(weapons.gameObject, "WeaponName1"), Text(weapons.gameObject, "WeaponName2") };
            weapons.weaponDescription = new[] { Text(weapons.gameObject, "WeaponDescription1"), Text(weapons.gameObject, "WeaponDescription2") };
            weapons.weaponSprite = new[] { Sprite(weapons.gameObject, "Weapon1"), Sprite(weapons.gameObject, "Weapon2") };
            weapons.highlighters = new[] { Child(weapons.gameObject, "Highlighter1"), Child(weapons.gameObject, "Highlighter2") };
            weapons.treesprites = Enumerable.Range(1, 6).Select(i => Sprite(weapons.gameObject, "Tree" + i)).ToArray();
            weapons.lines = Enumerable.Range(1, 8).Select(i => Bar(weapons.gameObject, "Line" + i, 1f)).ToArray();
            weapons.whiteColor = Color.white;
            weapons.orangeColor = new Color(1f, 0.5f, 0f);
            // okButton is the Ok sprite on the start game button, not the button itself.
            weapons.okButton = Sprite(Button(s, "Do_StartGame_", "start game").gameObject, "Ok");
            Button(s, "Do_Back_", "back");
            menus.weaponscreen = weapons;

            MenuScreen(ms, Menuswitcher.MainMenus.Game_2a, "Do_Pause_", "pause", "Do_FastForward_", "fast forward", "Do_Diplomacy_", "diplomacy");
            s = MenuScreen(ms, Menuswitcher.MainMenus.Pause_2b, "Do_Resume_", "resume", "Do_Restart_", "restart", "Do_Quit_", "quit");
            // The save and load buttons of save slot 2, their labels from the language file.
            SaveLoadUIWrapperBoth saveLoad = Child(s, "SaveLoad").AddComponent<SaveLoadUIWrapperBoth>();
            saveLoad.saveBtn = Button(saveLoad.gameObject, "Save");
            Text(saveLoad.saveBtn.gameObject, "Label").gameObject.AddComponent<LocalizeThis>().myID = "02_TM_Save";
            saveLoad.loadBtn = Button(saveLoad.gameObject, "Load");
            Text(saveLoad.loadBtn.gameObject, "Label").gameObject.AddComponent<LocalizeThis>().myID = "02_TM_Load";
            s = MenuScreen(ms, Menuswitcher.MainMenus.Research_2c, "Do_AbortResearch_", "back");
            menus.techlevels = new tk2dTextMesh[4];
            for (int i = 0; i < 4; i++)
            {
                // One research button and level text per branch 0 to 3, each named after the
                // branch, e.g. Do_Research_ and Level plus the branch name.
                AI.TechTree.Branches branch = (AI.TechTree.Branches)i;
                Button(s, "Do_Research_" + branch, "research " + branch.ToString().ToLower());
                menus.techlevels[i] = Text(s, "Level" + branch);
            }
            // The research of each super weapon slot, labelled from the language file: "research" and the slot's key name.
            for (int slot = 0; slot < 2; slot++)
            {
                LocalizeThis label = Text(Button(s, "Do_ResearchSuperWeapon_" + slot).gameObject, "Label").gameObject.AddComponent<LocalizeThis>();
                // Slot 0 gets the ID 02_TM_Key_super_weapon_1 and slot 1 02_TM_Key_super_weapon_2;
                // the button itself has no label argument.
                label.myID = "02_TM_Key_super_weapon_" + (slot + 1);
                label.locPrefix = "02_TM_Key_research";
                label.prefix = " ";
            }
            s = MenuScreen(ms, Menuswitcher.MainMenus.Diplomacy_2d, "Do_BackToGame_", "back");
            // NAPView2 lives outside the screens: it takes each match's alliances at its start and clears the pacts at its end.
            NAPView2 nap = Child(ms, "NAPView").AddComponent<NAPView2>();
            // The back button is the screen's Do_BackToGame_, found by path after MenuScreen made
            // it.
            nap.btnBack = s.transform.Find("Do_BackToGame_").gameObject;
            nap.btnCreatePact = Button(s, "CreatePact", "request pact");
            nap.btnReleasePact = Button(s, "ReleasePact", "leave pact");
            // Both pact buttons and the progress view start hidden.
            nap.btnCreatePact.gameObject.SetActive(false);
            nap.btnReleasePact.gameObject.SetActive(false);
            GameObject progress = Child(nap.gameObject, "ProgressView");
            nap.progressView = ProgressView(progress);
            progress.SetActive(false);
            // Six vector segments, Segment0 to Segment5, each disabled.
            nap.vectorSegments = Enumerable.Range(0, 6).Select(i => Segment(nap.gameObject, i)).ToArray();
            s = MenuScreen(ms, Menuswitcher.MainMenus.Results_3a, "Do_Restart_", "play again", "Do_Quit_", "title");
            menus.resulttext = Text(s, "ResultText");
            return cam;
        }

        // The key remapping on the pause screen (ControlsMapping): the info text, the row template (the
        // KeyRebind button with the key's text, the action's text and its highlight copy) and the reset
        // button's template; one row for each of the first 17 actions, the game's commands.
        static void Controls(GameObject screen, InputManager input)
        {
            GameObject go = Child(screen, "Controls");
            ControlsMapping cm = go.AddComponent<ControlsMapping>();
            cm.IM = input;
            cm.mapInfo = Text(go, "MapInfo");
            GameObject row = Child(go, "Row");
            // The rebind button is made with an empty label.
            Button(row, "KeyRebind", "");
            Text(row, "Action").gameObject.AddComponent<LocalizeThis>();
            GameObject highlight = Text(row, "Listening").gameObject;
            highlight.AddComponent<LocalizeThis>();
            // The Listening highlight starts inactive.
            highlight.SetActive(false);
            Button(Child(go, "Reset"), "ResetControls", "reset to defaults");
            // The 17 keys shown match the 17 strings below.
            cm.MaxKeysToDisplay = 17;
            cm.SpawnResetButton = true;
            // Each becomes a language ID with spaces as underscores, e.g. "fast forward" →
            // 02_TM_Key_fast_forward.
            cm.LocalizationStrings = new[] { "pause", "fast forward", "super weapon 1", "super weapon 2", "first strike", "scan", "diplomacy",
                "build cruise", "build irbm", "build icbm", "disarm", "research", "expand", "attack", "quick defend", "turn left", "turn right" }
                .Select(a => "02_TM_Key_" + a.Replace(' ', '_')).ToArray();
        }

        // A menu screen: a child of the Menuswitcher named after its MainMenus value, shown by ChangeToMenu,
        // with its buttons (name, label pairs).
        static GameObject MenuScreen(GameObject menuswitcher, Menuswitcher.MainMenus menu, params string[] buttons)
        {
            // The screen's object name is the enum member name, e.g. Title_1a.
            GameObject s = Child(menuswitcher, menu.ToString());
            s.SetActive(false);
            // Buttons come as name and label pairs; an odd trailing name would index past the end.
            for (int i = 0; i < buttons.Length; i += 2) Button(s, buttons[i], buttons[i + 1]);
            return s;
        }

        static GameObject CreditLine(string name)
        {
            GameObject go = Prefab(name);
            // A credit line template is one text child, TM_Text1.
            Text(go, "TM_Text1");
            return Template(go);
        }

        static NAPRequestProgressView ProgressView(GameObject go)
        {
            // Used both for a template and for the live view on the diplomacy screen.
            NAPRequestProgressView pv = go.AddComponent<NAPRequestProgressView>();
            pv.progressBar = Bar(go, "Bar", 100f);
            pv.btnCancel = Button(go, "Cancel", "cancel");
            return pv;
        }

        static VectorSegmentTD Segment(GameObject parent, int i)
        {
            VectorSegmentTD seg = Child(parent, "Segment" + i).AddComponent<VectorSegmentTD>();
            seg.lineMat = Mat("segment", Color.white);
            // Segments start disabled with a white segment material.
            seg.enabled = false;
            return seg;
        }
    }
}
