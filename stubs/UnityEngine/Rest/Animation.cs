// Stand-in for Unity's engine (UnityEngine): legacy Animation with clip timing on game time, Animator holding its parameters, StateMachineBehaviour, AnimationCurve (nothing is animated).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Stand-in hook: Unity computes the length from the clip's curves; here the host sets it.
        public float length { get; set; }
    }

    public class AnimationState
    {
        readonly AnimationClip clip;
        float time, speedValue = 1f, stamp;
        bool playing;

        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        // Advances the clip by the game time passed since the last look; a clip that ran past its end stops and rewinds (wrap mode Once).
        void Advance()
        {
            if (playing)
            {
                time += (Time.time - stamp) * speedValue;
                if (time >= clip.length || time < 0f) { playing = false; time = 0f; }
            }
            stamp = Time.time;
        }

        internal bool Playing { get { Advance(); return playing; } set { Advance(); playing = value; } }
        internal void Rewind() { Advance(); time = 0f; }

        public float speed { get { return speedValue; } set { Advance(); speedValue = value; } }
        public float normalizedTime { set { Advance(); time = value * clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips are copied by Instantiate; the play state of each clip is this component's own.
        List<string> clipNames = new List<string>();
        List<AnimationClip> clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        // Unity's API; the host adds the clips a prefab carries with it.
        public void AddClip(AnimationClip clip, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = clip;
            else { clipNames.Add(newName); clips.Add(clip); }
            states.Remove(newName);
        }

        public AnimationState this[string name]
        {
            get
            {
                int i;
                if (!states.TryGetValue(name, out AnimationState s) && (i = clipNames.IndexOf(name)) >= 0)
                    states[name] = s = new AnimationState(clips[i]);
                return s;
            }
        }

        List<AnimationState> States()
        {
            return clipNames.ConvertAll(n => this[n]);
        }

        public bool isPlaying { get { return States().Exists(s => s.Playing); } }

        public bool Play()
        {
            if (clip == null) return false;
            if (!clips.Contains(clip)) AddClip(clip, clip.name);
            return Play(clipNames[clips.IndexOf(clip)]);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in States()) if (s != state) { s.Playing = false; s.Rewind(); }
            state.Playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States()) { s.Playing = false; s.Rewind(); }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States()) s.Rewind();
        }

        public IEnumerator GetEnumerator() { return States().GetEnumerator(); }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        // Stand-in hook: the clip of the state the animator is in (Unity takes it from its controller).
        public AnimationClip currentClip;
        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = currentClip != null ? currentClip.length : 0f };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return currentClip != null ? new[] { new AnimatorClipInfo { clip = currentClip } } : new AnimatorClipInfo[0];
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Linear between keys, holding the first and last value outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time < keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
