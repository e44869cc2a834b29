/*
 * Builds the game's scene in code from a world file. Build loads World first, then creates each
 * top-level object through Root, which leaves it inactive and records it in roots. It then
 * attaches children, components, materials and textures, fills unset serialized fields with
 * Defaults, switches the roots on in creation order and runs one engine frame. The shared state is
 * the World property, the roots list and font; Build sets font before any Text call reads it.
 * LookupTexture and NationViews read World.Nations, so the world must be loaded before either
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Models;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The stand-in for loading the game's scene: creates in code the objects the scripts find by name,
    /// tag or type, with the components and field values they read, and the prefabs they instantiate.
    /// Everything is built inactive and then switched on root by root, so that Awake and OnEnable run
    /// once the objects they reach exist.
    /// </summary>
    public static partial class Scene
    {
        /// <summary>
        /// NationHeight is 0.2 above GlobeRadius, so nations placed at Direction * NationHeight sit
        /// just over the selector sphere's surface.
        /// </summary>
        public const float GlobeRadius = 50f, NationHeight = 50.2f;
        /// <summary>
        /// SelectorLayer is the only layer in the lookup raycast mask (1 &lt;&lt; 9 = 512). Buttons
        /// go on layer 2, outside that mask.
        /// </summary>
        public const int SelectorLayer = 9, IgnoreRaycastLayer = 2;
        /// <summary>
        /// The 2:1 size matches 360 by 180 degrees, so one pixel spans about 0.35 degrees each way
        /// (360 / 1024).
        /// </summary>
        public const int TextureWidth = 1024, TextureHeight = 512;

        /// <summary>
        /// Set by Build before anything else, because LookupTexture and NationViews read its
        /// nations.
        /// </summary>
        public static World World { get; private set; }

        /// <summary>The world file next to the program.</summary>
        public static string DefaultWorld { get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "world.txt"); } }

        /// <summary>
        /// Cleared at each Build. The order of this list is the order in which roots are switched
        /// on, and so the order their Awake and OnEnable run.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>
        /// Taken from FontSwitcher.standardWhite in Build. Text assigns it, so it must be set
        /// before the first Text call.
        /// </summary>
        static tk2dFontData font;

        // Alliance colours by UsedAlliances.AllianceName (NOTSET first).
        static readonly Color[] AllianceColors =
        {
            new Color(0.5f, 0.5f, 0.5f), new Color(0.2f, 0.4f, 1f), new Color(0.3f, 0.8f, 1f), new Color(1f, 0.2f, 0.2f),
            new Color(0.6f, 0.1f, 0.1f), new Color(1f, 0.6f, 0.1f), new Color(1f, 0.9f, 0.2f), new Color(0.9f, 0.1f, 0.4f),
            new Color(0.2f, 0.8f, 0.2f), new Color(0.1f, 0.6f, 0.6f), new Color(0.6f, 0.8f, 1f), new Color(0.1f, 0.4f, 0.1f),
            new Color(0.6f, 0.3f, 0.9f)
        };

        /// <summary>The start option that starts on the loader scene (Loader.FetchOBB) before the game's scene.</summary>
        public const string LoaderOption = "--loader";

        /// <summary>Registers the game's scene as "scene_0", the loader's next scene, and starts on it or, with loader, on the loader scene.</summary>
        public static void Start(string worldFile, bool loader)
        {
            // Registered on both paths, so each later switch to scene_0 calls Build again with the
            // same world file.
            EngineLoop.Scenes["scene_0"] = () => Build(worldFile);
            // Without the loader the scene is built at once and no extra frame runs here, because
            // Build runs its own first frame.
            if (!loader) { Build(worldFile); return; }
            new GameObject("FetchOBB").AddComponent<Loader.FetchOBB>();
            EngineLoop.RunFrame();
        }

        /// <summary>Builds the scene from the world file, switches it on (Awake, OnEnable) and runs its first frame (Start).</summary>
        public static void Build(string worldFile)
        {
            // Loaded first because LookupTexture and NationViews, called further down, read
            // World.Nations. A malformed world file throws here, before any object is created.
            World = World.Load(worldFile);
            // Emptied so that objects from an earlier Build are not switched on again with this
            // one.
            roots.Clear();
            effects.Clear();

            Shell shell = Root("Shell").AddComponent<Shell>();
            FontSwitcher fonts = Root("FontSwitcher").AddComponent<FontSwitcher>();
            // Each public field of FontSwitcher gets a tk2dFontData on a child named after the
            // field. Each such field must accept a tk2dFontData, or SetValue throws.
            foreach (FieldInfo f in typeof(FontSwitcher).GetFields())
                f.SetValue(fonts, Child(fonts.gameObject, f.Name).AddComponent<tk2dFontData>());
            // Captured here, before any Text call below uses it.
            font = fonts.standardWhite;
            Root("GameView").AddComponent<GameView>();
            Root("FingersScript").AddComponent<DigitalRubyShared.FingersScript>();
            GameObject steam = Root("SteamManager");
            steam.AddComponent<SteamManager>();
            steam.AddComponent<SteamStatsAndAchievements>();
            Root("Analytics").AddComponent<Analytics>();
            Root("ToolKit2DInitalizer").AddComponent<ToolKit2DInitalizer>();
            InputManager input = Root("InputManager").AddComponent<InputManager>();
            SoundMachine sm = Root("SoundMachine").AddComponent<SoundMachine>();
            sm.sounds = new AudioSource[8];
            // Eight AudioSources, each on its own child named Sound0 to Sound7.
            for (int i = 0; i < sm.sounds.Length; i++) sm.sounds[i] = Child(sm.gameObject, "Sound" + i).AddComponent<AudioSource>();

            Camera cam = Root("Main Camera", tag: "MainCamera").AddComponent<Camera>();
            // The camera sits 3000 units back on -z. A far clip of 5000 keeps the globe at the
            // origin, radius 50, well inside the view.
            cam.farClipPlane = 5000f;
            cam.transform.position = new Vector3(0f, 0f, -3000f);
            cam.gameObject.AddComponent<EnableCameraDepthInForward>();
            TBOrbitMod orbit = cam.gameObject.AddComponent<TBOrbitMod>();
            NationRotations rotations = cam.gameObject.AddComponent<NationRotations>();
            OrbitLocations locations = cam.gameObject.AddComponent<OrbitLocations>();

            GameObject player = Root("Player1Control");
            GameObject ui = Root("UICamera");
            GraphicsManager gm = Root("GraphicsManager").AddComponent<GraphicsManager>();
            SuperWeaponBaseBuilder swb = Root("SuperWeaponBaseBuilder").AddComponent<SuperWeaponBaseBuilder>();
            IntroRocketLauncher irl = Root("Introrocketlauncher", tag: "irl").AddComponent<IntroRocketLauncher>();
            GameObject globe = Root("finalglobe", tag: "fng");
            GameObject nations = Root("Nations");
            GameObject alliances = Root("Alliances");
            citymanager cities = Root("citymanager").AddComponent<citymanager>();

            // The globe: the "selector" sphere carries the nation lookup texture; the damage and fog
            // textures lie over it.
            GameObject selector = Child(globe, "selector", tag: "selector", layer: SelectorLayer);
            // The collider radius matches GlobeRadius, the sphere the lookup texture is wrapped
            // on.
            selector.AddComponent<MeshCollider>().radius = GlobeRadius;
            selector.AddComponent<MeshRenderer>().sharedMaterial = Mat("selector", Color.white, LookupTexture());
            LookUpTextureColor lookup = selector.AddComponent<LookUpTextureColor>();
            // Only the selector layer: 1 << 9 = 512.
            lookup.RaycastLayerMask = 1 << SelectorLayer;
            WriteTextureColor damage = selector.AddComponent<WriteTextureColor>();
            // The damage renderer sits on its own child. Its texture also becomes tex, and
            // originaltexture is a separate blank texture of the same 512 by 256 size.
            damage.therenderer = Child(globe, "damage").AddComponent<MeshRenderer>();
            damage.therenderer.sharedMaterial = Mat("damage", Color.white, new Texture2D(512, 256));
            damage.tex = (Texture2D)damage.therenderer.sharedMaterial.mainTexture;
            damage.originaltexture = new Texture2D(512, 256);
            GameObject fogObject = Child(globe, "fogofwar");
            WriteFogAlpha fog = fogObject.AddComponent<WriteFogAlpha>();
            fog.therenderer = fogObject.AddComponent<MeshRenderer>();
            // The fog material is black, with a 256 by 128 main texture and a _PathMask texture of
            // the same size.
            fog.therenderer.sharedMaterial = Mat("fogofwar", Color.black, new Texture2D(256, 128));
            fog.therenderer.sharedMaterial.SetTexture("_PathMask", new Texture2D(256, 128));
            fog.originaltexture = new Texture2D(256, 128);
            fog.sm = sm;
            FirstStrikeGlobe fsg = Child(globe, "FirstStrikeGlobe").AddComponent<FirstStrikeGlobe>();
            fsg.newOverlayHolder = Child(globe, "FirstStrikeOverlays").transform;
            // Six danger materials fade from white to red in fifths: i = 0 is white, i = 5 is red,
            // and i = 2 is 40 % of the way.
            fsg.dangerLevels = Enumerable.Range(0, 6).Select(i => Mat("danger" + i, Color.Lerp(Color.white, Color.red, i / 5f))).ToArray();
            GameObject trail = Prefab("aTrail");
            // The trail gets a LineRenderer with its own material before it is passed to Template.
            Rend<LineRenderer>(trail);
            fsg.aTrail = Template(trail);

            // The intro launcher reads nation colours through the same lookup component the
            // selector uses.
            irl.texlooker = lookup;
            gm._introrock = irl.transform;
            GraphicsMaterials(gm);

            // Not made with Root, so it stays out of roots and the final activation loop never
            // switches it on. Defaults is called on it separately.
            GameObject radial = new GameObject("RadialMenu");
            radial.SetActive(false);
            radialmaster radialScript = radial.AddComponent<radialmaster>();
            shell.Radialmaster = radialScript;
            shell.Radialmenu = radial;

            PlayerView view = PlayerControl(player, lookup, fog.therenderer, fsg, sm, radial);
            HighlightController highlight;
            // Ui fills shell.Menuswitcher and highlight through out parameters, and both are used
            // right after.
            shell.UiCam = Ui(ui, out shell.Menuswitcher, out highlight);
            Menuswitcher menus = shell.Menuswitcher;
            // The pause menu is found by the name of the Pause_2b enum value. If no child has that
            // name, Find returns null and .gameObject throws.
            Controls(menus.transform.Find(Menuswitcher.MainMenus.Pause_2b.ToString()).gameObject, input);
            menus.irl = irl;
            menus.playerscript = view;
            menus.citymanag = cities;
            menus.camorbit = orbit;
            menus.nationrotations = rotations;
            // Uses font, which was set near the top of Build.
            locations.savedInfo = Text(ui, "SavedInfo");

            // Must exist before NationViews, which puts each nation's hidden _HL renderer under
            // it.
            highlight.HighlighterParent = Child(globe, "HighlightOverlays");
            NationViews(nations, alliances, cities, highlight.HighlighterParent, fsg.newOverlayHolder);
            // Passing true includes inactive children. At least one NAPView2 must exist under the
            // menus, or indexing [0] throws.
            MakePrefabs(gm, swb, menus.GetComponentsInChildren<NAP.NAPView2>(true)[0]);

            // Defaults runs while everything is still inactive, so scripts see empty arrays, lists
            // and strings instead of null from their first Awake.
            foreach (GameObject root in roots) Defaults(root);
            Defaults(radial);
            // Awake and OnEnable run only now, root by root in creation order, when every object
            // they look up by name, tag or type already exists.
            foreach (GameObject root in roots) root.SetActive(true);
            // This frame runs Start on the scripts just switched on.
            EngineLoop.RunFrame();
        }

        // A top-level object, switched on with the scene in the order of creation.
        static GameObject Root(string name, string tag = null)
        {
            GameObject go = new GameObject(name);
            // Switched off before any component is added, so added scripts get no Awake or
            // OnEnable until the root is switched on.
            go.SetActive(false);
            if (tag != null) go.tag = tag;
            roots.Add(go);
            return go;
        }

        static GameObject Child(GameObject parent, string name, string tag = null, int layer = 0)
        {
            GameObject go = new GameObject(name);
            // With false, the child keeps its default local position, rotation and scale under the
            // parent. It is inactive whenever its root still is.
            go.transform.SetParent(parent.transform, false);
            if (tag != null) go.tag = tag;
            // The layer is always set; the default 0 is Unity's Default layer.
            go.layer = layer;
            return go;
        }

        static Material Mat(string name, Color color, Texture texture = null)
        {
            // Every material uses the Standard shader. The texture is set only when one is given.
            Material m = new Material(Shader.Find("Standard")) { name = name, color = color };
            if (texture != null) m.mainTexture = texture;
            return m;
        }

        // A renderer with its own material, as every renderer in the editor has one.
        static T Rend<T>(GameObject go) where T : Renderer
        {
            T r = go.AddComponent<T>();
            // The material is white and named after the object.
            r.sharedMaterial = Mat(go.name, Color.white);
            return r;
        }

        static tk2dTextMesh Text(GameObject parent, string name, string text = "")
        {
            tk2dTextMesh t = Child(parent, name).AddComponent<tk2dTextMesh>();
            t.text = text;
            t.font = font;
            return t;
        }

        static tk2dSprite Sprite(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<tk2dSprite>();
        }

        static tk2dSlicedSprite Bar(GameObject parent, string name, float width)
        {
            tk2dSlicedSprite s = Child(parent, name).AddComponent<tk2dSlicedSprite>();
            // Only the width varies; the height is fixed at 4.
            s.dimensions = new Vector2(width, 4f);
            return s;
        }

        // A UI button: a tk2dUIItem with its collider (out of the globe's raycasts) and a label.
        static tk2dUIItem Button(GameObject parent, string name, string label = null)
        {
            // On layer 2, the selector's raycast, masked to layer 9, does not hit button
            // colliders.
            GameObject go = Child(parent, name, layer: IgnoreRaycastLayer);
            go.AddComponent<SphereCollider>();
            if (label != null) Text(go, "Label", label);
            return go.AddComponent<tk2dUIItem>();
        }

        /// <summary>
        /// What Unity's serialization gives a scene object's scripts: serialized arrays and lists that
        /// were left empty are empty, not null, and so are strings.
        /// </summary>
        static void Defaults(GameObject go)
        {
            // Passing true covers inactive objects, which at this point is all of them. The inner
            // loop walks each script's own class and its bases up to MonoBehaviour.
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
                for (Type t = b.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        // Fields marked [NonSerialized] and fields already holding a value are
                        // left alone; only nulls are replaced.
                        if (f.IsNotSerialized || f.GetValue(b) != null) continue;
                        Type ft = f.FieldType;
                        // For example, a null string becomes "", a null int[] becomes an empty
                        // int[], and a null List<Vector3> becomes a new empty list. A null
                        // Dictionary, or an array of a class that is not serializable, stays null.
                        if (ft == typeof(string)) f.SetValue(b, "");
                        else if (ft.IsArray && Serialized(ft.GetElementType())) f.SetValue(b, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Serialized(ft.GetGenericArguments()[0]))
                            f.SetValue(b, Activator.CreateInstance(ft));
                    }
        }

        static bool Serialized(Type t)
        {
            // Counts as serializable: a primitive, an enum, a string, any UnityEngine.Object type,
            // any type in the UnityEngine namespace such as Vector3 or Color, or a type with
            // [Serializable] declared on itself rather than inherited.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void GraphicsMaterials(GraphicsManager gm)
        {
            gm._nationDestroy = Mat("nationDestroy", new Color(0.2f, 0.2f, 0.2f));
            gm._overlayHighlight = Mat("overlayHighlight", Color.white);
            gm._overlayDestroyed = Mat("overlayDestroyed", Color.black);
            gm._overlayCobalt = Mat("overlayCobalt", Color.blue);
            gm._overlayDirty = Mat("overlayDirty", new Color(0f, 1f, 0f));
            gm._overlayBurned = Mat("overlayBurned", Color.red);
            // One material per colour, indexed like AllianceColors by the alliance enum's integer
            // value and named after that value.
            gm.neutralMaterials = AllianceColors.Select((c, i) => Mat("neutral" + (UsedAlliances.AllianceName)i, c)).ToArray();
            // Busy colours are 40 % of the way to white: (0.2, 0.4, 1) gives (0.52, 0.64, 1).
            gm.busyMaterials = AllianceColors.Select((c, i) => Mat("busy" + (UsedAlliances.AllianceName)i, Color.Lerp(c, Color.white, 0.4f))).ToArray();
        }

        /// <summary>
        /// The nation lookup texture: each pixel (u, v) takes the colour of the nation nearest to its
        /// latitude/longitude, within 9 degrees; the rest is sea (transparent).
        /// </summary>
        static Texture2D LookupTexture()
        {
            // Each of the 1024 × 512 pixels is tested against every nation, so the cost grows with
            // the nation count.
            Texture2D tex = new Texture2D(TextureWidth, TextureHeight);
            // The directions are computed once, not once per pixel.
            Vector3[] dirs = World.Nations.Select(n => n.Direction).ToArray();
            // cos 9° ≈ 0.988. A dot product above it means the angle to the nation is under 9
            // degrees.
            float limit = Mathf.Cos(9f * Mathf.Deg2Rad);
            for (int y = 0; y < TextureHeight; y++)
                for (int x = 0; x < TextureWidth; x++)
                {
                    // Row y maps to latitudes from −90 up to just below 90, and column x to
                    // longitudes from −180 up to just below 180. For example, x = 768, y = 384
                    // gives latitude 45, longitude 90.
                    Vector3 d = World.Direction(((float)y / TextureHeight - 0.5f) * 180f, ((float)x / TextureWidth - 0.5f) * 360f);
                    int best = -1;
                    // Starting at the limit means only nations within 9 degrees can win. The
                    // strict > keeps the first of equally near nations.
                    float bestDot = limit;
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        float dot = Vector3.Dot(d, dirs[i]);
                        if (dot > bestDot) { bestDot = dot; best = i; }
                    }
                    // Pixels near no nation get alpha 0. Every other pixel gets its nation's index
                    // colour.
                    tex.SetPixel(x, y, best < 0 ? new Color32(0, 0, 0, 0) : NationColor(best));
                }
            return tex;
        }

        static Color32 NationColor(int i)
        {
            // A colour built from the nation's index in World.Nations: i = 0 gives (10, 250, 60),
            // i = 1 gives (15, 247, 97), both with full alpha.
            return new Color32((byte)(10 + i * 5), (byte)(250 - i * 3), (byte)(60 + i * 37 % 150), 255);
        }

        static void NationViews(GameObject nations, GameObject alliances, citymanager cities, GameObject highlights, Transform overlays)
        {
            GameObject expander = Prefab("Expander");
            // The Expander and the Burner are each built once with an Arrow child, then shared by
            // every NationView.
            expander.AddComponent<ExpandSetup>().arrow = Child(expander, "Arrow").transform;
            expander = Template(expander);
            GameObject burner = Prefab("Burner");
            burner.AddComponent<BurnSetUp>().arrow = Child(burner, "Arrow").transform;
            burner = Template(burner);

            var views = new Dictionary<string, NationView>();
            var cityList = new List<city>();
            foreach (NationData d in World.Nations)
            {
                // A group is created on first use, so nations that share a Group end up under one
                // child of Nations.
                Transform group = nations.transform.Find(d.Group) ?? Child(nations, d.Group).transform;
                GameObject n = Child(group.gameObject, d.Name);
                Vector3 up = d.Direction;
                n.transform.position = up * NationHeight;
                // The local up axis points away from the globe centre. Forward is world up with
                // its part along that axis removed, the northward tangent.
                n.transform.rotation = Quaternion.LookRotation((Vector3.up - up * up.y).normalized, up);
                NationView nv = n.AddComponent<NationView>();
                // "-" means no alliance. Any other value must exactly match an AllianceName enum
                // name, or Enum.Parse throws.
                nv.legacyAllianceName = d.Alliance == "-" ? UsedAlliances.AllianceName.NOTSET : (UsedAlliances.AllianceName)Enum.Parse(typeof(UsedAlliances.AllianceName), d.Alliance);
                nv.legacyNumWeaponsOfType = d.Rockets;
                nv.warningparticle = Fx("warningparticle", 2f);
                nv.expander = expander;
                nv.burner = burner;
                // The capital colour is the alliance colour taken 60 % of the way to white.
                nv.CapitalMaterial = Mat("capital", Color.Lerp(AllianceColors[(int)nv.legacyAllianceName], Color.white, 0.6f));
                Child(n, "Rocketbase").AddComponent<RocketBase>();
                // Each nation gets three renderers named after it with the suffixes _NV, _HL and
                // _OL; only _NV starts enabled.
                Rend<MeshRenderer>(Child(n, d.Name + "_NV"));
                Rend<MeshRenderer>(Child(n, d.Name + "_HL")).enabled = false;
                Rend<MeshRenderer>(Child(n, d.Name + "_OL")).enabled = false;
                Progressbar bar = Child(n, "Progressbar").AddComponent<Progressbar>();
                bar.bar = Child(bar.gameObject, "Bar").AddComponent<ProgressbarMenu>();
                // The bars are 10 wide, and Bar fixes their height at 4.
                bar.bar.back = Bar(bar.bar.gameObject, "Back", 10f);
                bar.bar.front = Bar(bar.bar.gameObject, "Front", 10f);
                bar.weaponbar = Bar(bar.gameObject, "Weaponbar", 10f);
                nv.buildprogress = bar;
                // Each nation gets two more hidden _HL renderers, one under the highlight parent
                // and one under the strike overlay holder.
                Rend<MeshRenderer>(Child(highlights, d.Name + "_HL")).enabled = false;
                Rend<MeshRenderer>(Child(overlays.gameObject, d.Name + "_HL")).enabled = false;
                views[d.Name] = nv;

                // One city per nation, named by its City column, placed at the nation's position
                // and given its population.
                city c = Child(cities.gameObject, d.City).AddComponent<city>();
                c.transform.position = n.transform.position;
                c.population = d.Population;
                c.citysprite = c.gameObject.AddComponent<tk2dSprite>();
                c.citysprite.SetSprite("2a_city-icon");
                cityList.Add(c);
            }
            // Links are set in a second pass, once every NationView exists, since a nation can
            // name one listed after it. World.Load has already thrown for any unknown name.
            foreach (NationData d in World.Nations)
            {
                views[d.Name].legacyNeighborNations = d.Neighbours.Select(x => views[x]).ToArray();
                views[d.Name].legacySeabridgeNations = d.SeaBridges.Select(x => views[x]).ToArray();
            }
            // allcities keeps the order of World.Nations.
            cities.allcities = cityList.ToArray();

            // One AllianceView per enum value except NOTSET, coloured by its AllianceColors entry.
            // An enum value past the end of that array throws here.
            foreach (UsedAlliances.AllianceName name in Enum.GetValues(typeof(UsedAlliances.AllianceName)))
            {
                if (name == UsedAlliances.AllianceName.NOTSET) continue;
                Color color = AllianceColors[(int)name];
                GameObject a = Child(alliances, "Alliance_" + name);
                AllianceView av = a.AddComponent<AllianceView>();
                av.assignedAllianceName = name;
                av.materialHighlighter = Mat("highlight" + name, color);
                av.materialCapitalHighlighter = Mat("capitalHighlight" + name, Color.Lerp(color, Color.white, 0.5f));
                // Four tech tree start values, all zero.
                av.legacyTechTreeStart = new int[4];
                av.legacyMatreialAllianceIdle = Mat("idle" + name, color);
                av.legacyMatreialAllianceBusy = Mat("busy" + name, Color.Lerp(color, Color.white, 0.4f));
                av.legacyMatreialAllianceHit = Mat("hit" + name, Color.red);
                GameObject emblem = Child(a, "Emblem");
                av.legacyAllianceEmblem = emblem.AddComponent<tk2dSprite>();
                av.legacyAllianceEmblem.color = color;
                // Created, then switched off, so the emblem starts hidden.
                emblem.SetActive(false);
                Child(a, "SuperWeaponManager").AddComponent<SuperWeaponManagerView>();
            }
        }
    }
}
