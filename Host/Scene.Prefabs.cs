/*
 * Builds the templates the game scripts instantiate: rockets, missiles, interceptors, aircraft,
 * the super weapons, effects and the pact list parts. Each template starts as an inactive object
 * from Prefab and gets its scripts and the parts the code sets by hand. Wire then fills the
 * script's remaining public reference fields by reflection, and Template applies Defaults and
 * hands the object to EngineLoop.MakePrefab. Wire only fills nulls, so anything set before it is
 * kept, and the order hand-set, then Wire, then Template matters. Effect templates are cached by
 * name, so every weapon that names the same effect shares one; MakePrefabs stores the results on
 * the GraphicsManager, SuperWeaponBaseBuilder and NAPView2 it is given.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FirstStrike.Alerts;
using NAP;
using UnityEngine;

namespace Host
{
    // The prefabs: templates outside the scene (EngineLoop.MakePrefab) that the scripts Instantiate.
    public static partial class Scene
    {
        // Spawned effects: short-lived objects that remove themselves (DestroyTimed).
        static readonly string[] Effects = { "explosion", "startsmoke", "groundburn", "fallexplo", "nukeprefab", "particleFireFlash",
            "EMPEffectPrefab", "cobaltGroundSound", "abschussWolke", "smoketrail" };
        // References the scripts set themselves when a weapon is launched.
        static readonly string[] SetAtLaunch = { "startTrans", "introrock", "targetTransform", "targetWeapon", "theEarth", "playerscript", "superWeaponBaseBuilderGO" };
        /// <summary>
        /// Effect templates by name; the first Fx call for a name decides its lifetime, and a later
        /// call with another life returns the existing template unchanged.
        /// </summary>
        static readonly Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();

        static GameObject Prefab(string name)
        {
            // Every template and effect starts from this empty, inactive object.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static GameObject Template(GameObject go)
        {
            // Defaults runs before MakePrefab, so the template already carries them when it
            // becomes a prefab; returning the same object lets callers template and assign in one
            // expression.
            Defaults(go);
            EngineLoop.MakePrefab(go);
            return go;
        }

        static GameObject Fx(string name, float life = 3f)
        {
            GameObject fx;
            // Builds an effect template once per name: an inactive object whose DestroyTimed
            // removes each spawned copy after life seconds, 3 unless a caller gives another.
            if (!effects.TryGetValue(name, out fx))
            {
                fx = Prefab(name);
                fx.AddComponent<DestroyTimed>().deadtime = life;
                effects[name] = Template(fx);
            }
            return fx;
        }

        /// <summary>
        /// Wires the art references of a weapon prefab's script that the launch code leaves to the prefab:
        /// each unset reference gets a part of its type (a shared effect prefab for spawned effects), each
        /// array the number of parts given as "field", count pairs.
        /// </summary>
        static void Wire(Component c, params object[] counts)
        {
            var sizes = new Dictionary<string, int>();
            // Turns the pairs into sizes, e.g. ("falloffs", 6, "BallLocators", 5) gives falloffs →
            // 6 and BallLocators → 5; a trailing unpaired item is skipped, and a name must be a
            // string and a size an int or the casts throw.
            for (int i = 0; i + 1 < counts.Length; i += 2) sizes[(string)counts[i]] = (int)counts[i + 1];
            // Walks from the script's own type up to MonoBehaviour, reading each level's declared
            // public fields once; the script must derive from MonoBehaviour for the walk to stop.
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Value-type fields box to a non-null value here, so speeds, vectors and other
                    // structs are never touched; only null references are filled, and the names in
                    // SetAtLaunch are left for the scripts to set.
                    if (f.GetValue(c) != null || Array.IndexOf(SetAtLaunch, f.Name) >= 0) continue;
                    if (f.FieldType.IsArray)
                    {
                        int n;
                        // An array with no size given gets n = 0: an empty array rather than null.
                        sizes.TryGetValue(f.Name, out n);
                        Array a = Array.CreateInstance(f.FieldType.GetElementType(), n);
                        // Elements are named after the field and their index, e.g. "falloffs" with
                        // 6 gives falloffs0 to falloffs5, so no element name matches an Effects
                        // name and a GameObject array gets children, never the shared effects.
                        for (int i = 0; i < n; i++) a.SetValue(Part(c.gameObject, f.FieldType.GetElementType(), f.Name + i), i);
                        f.SetValue(c, a);
                    }
                    else
                    {
                        object part = Part(c.gameObject, f.FieldType, f.Name);
                        // Part returns null for types it does not build, which leaves the field
                        // null.
                        if (part != null) f.SetValue(c, part);
                    }
                }
        }

        static object Part(GameObject go, Type type, string name)
        {
            // A GameObject field named in Effects gets the shared effect template; any other gets
            // a new child named after the field.
            if (type == typeof(GameObject)) return Array.IndexOf(Effects, name) >= 0 ? Fx(name) : Child(go, name);
            if (type == typeof(Transform)) return Child(go, name).transform;
            if (type == typeof(Material)) return Mat(name, Color.white);
            if (type == typeof(AnimationClip)) return Clip(name, 1f);
            if (type == typeof(AudioClip)) return new AudioClip { name = name, length = 1f };
            if (type == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            // The abstract Renderer and Collider field types map to MeshRenderer and
            // SphereCollider so AddComponent gets a concrete type.
            if (type == typeof(Renderer)) type = typeof(MeshRenderer);
            if (type == typeof(Collider)) type = typeof(SphereCollider);
            // Only engine components, tk2d sprites and tk2dTextMesh are built; other component
            // types, such as the game's own scripts, and non-component types return null and stay
            // unset.
            if (!typeof(Component).IsAssignableFrom(type) || (type.Assembly != typeof(Component).Assembly && !typeof(tk2dBaseSprite).IsAssignableFrom(type) && type != typeof(tk2dTextMesh)))
                return null;
            Component part = Child(go, name).AddComponent(type);
            if (part is Animation) ((Animation)part).clip = Clip(name, 1f);
            if (part is Animator) ((Animator)part).currentClip = Clip(name, 1f);
            if (part is Renderer) ((Renderer)part).sharedMaterial = Mat(name, Color.white);
            // Colliders made here start disabled, so they are not hit by raycasts until a script
            // enables them.
            if (part is Collider) ((Collider)part).enabled = false;
            if (part is tk2dTextMesh) ((tk2dTextMesh)part).font = font;
            return part;
        }

        static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        // A rocket: its model, trajectory line, the target ball that interceptors aim at ("rotarg") and effects.
        static GameObject Rocket<T>(string name, float speed, bool interceptable = true) where T : NRocket
        {
            GameObject go = Prefab(name);
            T r = go.AddComponent<T>();
            r.speed = speed;
            r.rockettrans = Child(go, "Model").transform;
            r.rocket = Rend<MeshRenderer>(r.rockettrans.gameObject);
            r.trajectory = Rend<LineRenderer>(Child(go, "Trajectory"));
            // Dummy rockets pass false and get neither the "rocket" tag nor a target ball.
            if (interceptable)
            {
                go.tag = "rocket";
                r.InterceptTargetGO = TargetBall(go);
            }
            // Returned untemplated, so each caller can Wire its concrete script before Template.
            return r.gameObject;
        }

        // What interceptors aim at ("rotarg"); NationView shows it while a defender may intercept.
        static GameObject TargetBall(GameObject parent)
        {
            GameObject ball = Child(parent, "TargetBall", tag: "rotarg");
            Collider col = ball.AddComponent<SphereCollider>();
            col.radius = 1.5f;
            // Collider and renderer both start off: the ball is neither hit nor drawn until it is
            // shown.
            col.enabled = false;
            Rend<MeshRenderer>(ball).enabled = false;
            return ball;
        }

        // An aircraft flies its "thebomber" part, which the defenders find by the tag "air": turning the
        // aircraft at the globe's centre carries it along the globe at its flight height.
        static GameObject Aircraft<T>(string name, params object[] counts) where T : Aircraft
        {
            GameObject go = Prefab(name);
            T a = go.AddComponent<T>();
            a.thebomber = Child(go, "thebomber", tag: "air").transform;
            a.thebomber.localPosition = new Vector3(0f, 0f, GlobeRadius + 5f);
            a.bombermodel = Child(a.thebomber.gameObject, "bombermodel");
            // The target ball hangs on thebomber, so it travels with the aircraft instead of
            // staying at the globe's centre.
            a.InterceptTargetGO = TargetBall(a.thebomber.gameObject);
            // Wire runs after these fields are set, so it fills only the rest, with array sizes
            // from counts such as "bomberanims", 3.
            Wire(a, counts);
            return Template(go);
        }

        static GameObject Interceptor(string name)
        {
            GameObject go = Prefab(name);
            Rocket_Intercept r = go.AddComponent<Rocket_Intercept>();
            // Interceptors fly at 0.5, faster than each attacking rocket and missile built here
            // (0.1 to 0.3).
            r.speed = 0.5f;
            Wire(r);
            return Template(go);
        }

        // Cruise, IRBM and ICBM, indexed by Weapon.WeaponType.
        static GameObject[] Rockets(string name, float speed)
        {
            var l = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Each name is the prefix plus the WeaponType member for index i.
                GameObject go = Rocket<Rocket>(name + (Weapon.WeaponType)i, speed);
                Wire(go.GetComponent<Rocket>());
                l[i] = Template(go);
            }
            return l;
        }

        static void MakePrefabs(GraphicsManager gm, SuperWeaponBaseBuilder swb, NAPView2 napView)
        {
            // Speeds: basic rockets 0.1, advanced 0.125, dummies 0.2 and missiles 0.3.
            gm.basicrockets = Rockets("Rocket_", 0.1f);
            gm.advancedrockets = Rockets("AdvancedRocket_", 0.125f);
            gm.dummyrockets = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject go = Rocket<RocketDummy>("DummyRocket" + i, 0.2f, false);
                Wire(go.GetComponent<RocketDummy>());
                gm.dummyrockets[i] = Template(go);
            }
            gm.missiles = new GameObject[3];
            string[] missiles = { "TridentMissile", "SiloMissile", "ArsenalMissile" };
            for (int i = 0; i < 3; i++)
            {
                GameObject go = Rocket<Missile>(missiles[i], 0.3f);
                Wire(go.GetComponent<Missile>());
                gm.missiles[i] = Template(go);
            }
            gm._interceptrocket = Interceptor("InterceptRocket");
            gm._advancedinterceptrocket = Interceptor("AdvancedInterceptRocket");
            // This effect is not in Effects, so only this call creates it, living two seconds.
            gm.attackWarningParticle = Fx("attackWarningParticle", 2f);
            gm._attackRings = AttackRings();

            // The pairs after each name size arrays of the weapon's script, e.g. Trident gets six
            // MissilesGO children and three Trajectories entries.
            swb.superWeaponPrefabs = new[]
            {
                WeaponRocket<TSAR>("TSAR", "falloffs", 6),
                Aircraft<StealthBomber>("StealthBomber", "bomberanims", 3, "bombermaterials", 2, "bombertrails", 2),
                WeaponRocket<Cobalt>("Cobalt"),
                IronDomePrefab(),
                Aircraft<Paratrooper>("Infiltrators", "bomberanims", 3),
                SatellitePrefab(),
                WeaponRocket<HyperSonic>("HyperSonic"),
                EmpPrefab(),
                WeaponRocket<TridentRocket>("Trident", "MissilesGO", 6, "Trajectories", 3),
                WeaponRocket<DirtyRocket>("DirtyRocket", "falloffs", 3),
                WeaponRocket<SiloBurner>("SiloBurner", "falloffs", 4, "BallLocators", 5),
                ArsenalThrowerPrefab()
            };

            // The alert is registered with Resources under its name instead of going through
            // Template, so Defaults is applied by hand and EngineLoop.MakePrefab is not called.
            GameObject alert = Prefab("NAPAlert");
            Wire(alert.AddComponent<NAPAlert>());
            Defaults(alert);
            Resources.Register("NAPAlert", alert);

            GameObject entry = Prefab("NAPListEntry");
            NAPListEntry e = entry.AddComponent<NAPListEntry>();
            // The pact list entry: emblem, ring and skull sprites, a RotHandle that carries the
            // name text, and a Select button.
            e.allianceEmblem = Sprite(entry, "Emblem");
            e.ring = Sprite(entry, "Ring");
            e.skull = Sprite(entry, "Skull");
            e.rotHandle = Child(entry, "RotHandle").transform;
            e.displayName = Text(e.rotHandle.gameObject, "DisplayName");
            Button(entry, "Select");
            napView.napListEntryPrefab = Template(entry);
            GameObject line = Prefab("PactLine");
            // The globe's pact line is a bare LineRenderer template.
            Rend<LineRenderer>(line);
            napView.pactLineOnGlobePrefab = Template(line);
        }

        static GameObject WeaponRocket<T>(string name, params object[] counts) where T : NRocket
        {
            // The body already sets stages and faders, so Wire leaves them and fills only the
            // remaining references.
            GameObject go = WeaponRocketBody<T>(name);
            Wire(go.GetComponent<T>(), counts);
            return Template(go);
        }

        // A super weapon rocket: its animated model (the scripts take GetComponentInChildren<Animator>)
        // and two stages that drop off.
        static GameObject WeaponRocketBody<T>(string name) where T : NRocket
        {
            GameObject go = Rocket<T>(name, 0.1f);
            T r = go.GetComponent<T>();
            // The Animator sits on the model with a one-second clip named after the weapon.
            r.rockettrans.gameObject.AddComponent<Animator>().currentClip = Clip(name, 1f);
            r.stages = new GameObject[2];
            r.faders = new Rocket_fadeintoNothingness[2];
            // Two stages, Stage1 and Stage2, each a child of the model with its own renderer and a
            // one-second fader whose references Wire fills.
            for (int i = 0; i < 2; i++)
            {
                r.stages[i] = Child(r.rockettrans.gameObject, "Stage" + (i + 1));
                Rend<MeshRenderer>(r.stages[i]);
                r.faders[i] = r.stages[i].AddComponent<Rocket_fadeintoNothingness>();
                r.faders[i].fadetime = 1f;
                Wire(r.faders[i]);
            }
            // Left untemplated so EmpPrefab can add its field before templating.
            return go;
        }

        static GameObject EmpPrefab()
        {
            GameObject go = WeaponRocketBody<EMPRocket>("EMPRocket");
            GameObject field = Prefab("EMPField");
            field.AddComponent<EMPField>();
            // EMPEffectPrefab is also an Effects name: setting it to the EMPField template before
            // Wire keeps Wire from giving it the shared DestroyTimed effect.
            go.GetComponent<EMPRocket>().EMPEffectPrefab = Template(field);
            Wire(go.GetComponent<EMPRocket>(), "falloffs", 2);
            return Template(go);
        }

        // The satellite orbits on a chain of hinges at the globe's centre (myHinge, MyABHinge, then the
        // satellite, which carries the "air" part); its trail hangs on a chain of its own.
        static GameObject SatellitePrefab()
        {
            // Aircraft has already wired and templated the satellite, making the hinges,
            // satellite, pod and trail parts as children of the root; these lines re-parent them
            // into the two chains.
            Satellite s = Aircraft<Satellite>("Satellite").GetComponent<Satellite>();
            s.MyABHinge.SetParent(s.myHinge, false);
            s.theSatelite.transform.SetParent(s.MyABHinge, false);
            s.thePod.transform.SetParent(s.theSatelite.transform, false);
            s.thebomber.SetParent(s.theSatelite.transform, false);
            // Zeroing thebomber's position undoes the flight height Aircraft set, putting the
            // "air" part on the satellite itself.
            s.thebomber.localPosition = Vector3.zero;
            s.TrailABHinge.SetParent(s.TrailHinge, false);
            s.TrailRendering.transform.SetParent(s.TrailABHinge, false);
            GameObject detach = Prefab("SatelliteDetach");
            Rend<MeshRenderer>(detach);
            Rocket_fadeintoNothingness fader = detach.AddComponent<Rocket_fadeintoNothingness>();
            fader.fadetime = 1f;
            Wire(fader);
            // theDetach is set to its own template: a renderer that fades out over one second.
            s.theDetach = Template(detach);
            return s.gameObject;
        }

        // The dome's script sits below its root (superweaponbasebuilder takes GetComponentInChildren).
        static GameObject IronDomePrefab()
        {
            GameObject go = Prefab("IronDome");
            IronDome dome = Child(go, "Dome").AddComponent<IronDome>();
            // The dome child is scaled to twice domeRadius on each axis, e.g. a radius of 10 gives
            // a scale of 20.
            dome.transform.localScale = Vector3.one * (dome.domeRadius * 2f);
            GameObject crazy = Prefab("CrazyInterceptRocket");
            // Fast enough to meet a rocket in the last second before it lands inside the dome.
            Rocket_Intercept_Crazy cr = crazy.AddComponent<Rocket_Intercept_Crazy>();
            cr.speed = 8f;
            Wire(cr);
            // crazyRocket is set before Wire(dome), so Wire keeps it.
            dome.crazyRocket = Template(crazy);
            Wire(dome, "domesTrans", 3, "domesAnim", 3, "animationClips", 2, "wantedRotation", 3, "originalRotation", 3);
            return Template(go);
        }

        static GameObject ArsenalThrowerPrefab()
        {
            GameObject go = Prefab("ArsenalThrower");
            // The script sits on the Thrower child, whose Model has an Animator with a one-second
            // SetUp clip; Wire then gives it six RocketPositions.
            ArsenalThrower at = Child(go, "Thrower").AddComponent<ArsenalThrower>();
            Child(at.gameObject, "Model").AddComponent<Animator>().currentClip = Clip("SetUp", 1f);
            Wire(at, "RocketPositions", 6);
            return Template(go);
        }

        // Range rings: four circles (drawn when enabled) with their shadows.
        static GameObject AttackRings()
        {
            GameObject go = Prefab("AttackRings");
            ringadjuster ra = go.AddComponent<ringadjuster>();
            // Blue and orange ring materials.
            ra.bluematerial = Mat("blue", Color.blue);
            ra.orangematerial = Mat("orange", new Color(1f, 0.5f, 0f));
            ra.circles = new vectorcircle[4];
            ra.shadows = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject ring = Child(go, "Circle" + (i + 1));
                ra.circles[i] = ring.AddComponent<vectorcircle>();
                // The four circles, radii 35, 52, 76 and 95, start disabled, and each shadow
                // starts with its renderer hidden and its object inactive.
                ra.circles[i].enabled = false;
                ra.circles[i].lineradius = new[] { 35f, 52f, 76f, 95f }[i];
                ra.shadows[i] = Child(go, "Shadow" + (i + 1));
                Rend<MeshRenderer>(ra.shadows[i]).enabled = false;
                ra.shadows[i].SetActive(false);
            }
            return Template(go);
        }
    }
}
