// Stand-in for the Unity engine (UnityEngine): Animator, AudioSource, AudioClip, ParticleSystem that keep state over time, no rendering or sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;

        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }

        public bool IsName(string name)
        {
            return this.name == name || "Base Layer." + this.name == name;
        }
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    // Every state lasts StateLength seconds of scaled time (unscaled in UnscaledTime mode). The
    // current state is the one last played; SetBool(p, true) or SetTrigger(p) moves to state p,
    // SetBool("xIn", false) to "xOut".
    // Until told otherwise the animator plays its default state once, from when it was enabled,
    // then rests in a state named "End".
    public class Animator : Behaviour
    {
        public const float StateLength = 1f;

        static readonly Dictionary<int, string> HashNames = new Dictionary<int, string>();

        string state;
        float stateStart;

        public AnimatorUpdateMode updateMode { get; set; }

        float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name)
                {
                    h = (h ^ c) * 16777619;
                }
                HashNames[h] = name;
                return h;
            }
        }

        static string NameOf(int hash)
        {
            return HashNames.TryGetValue(hash, out string name) ? name : hash.ToString();
        }

        void OnEnable()
        {
            // Unity restarts the controller when an animator is enabled or its object activated.
            state = null;
            stateStart = Now;
        }

        void Enter(string name, float normalizedTime)
        {
            state = name;
            stateStart = Now - normalizedTime * StateLength;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (state == stateName)
                {
                    return;
                }
                normalizedTime = 0f;
            }
            Enter(stateName, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(NameOf(stateNameHash), layer, normalizedTime);
        }

        public void Stop() { }

        public void SetBool(string name, bool value)
        {
            string target = value ? name : (name.EndsWith("In") ? name.Substring(0, name.Length - 2) + "Out" : null);
            if (target != null && target != state)
            {
                Enter(target, 0f);
            }
        }

        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }

        public void SetTrigger(string name) { Enter(name, 0f); }

        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Rounded, so float time sums still reach 1 after exactly StateLength seconds.
            float t = (float)System.Math.Round((Now - stateStart) / StateLength, 4);
            string name = state ?? (t >= 1f ? "End" : "");
            return new AnimatorStateInfo { name = name, normalizedTime = t, length = StateLength };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    // Plays over unscaled time; a clip ends after its length unless it loops.
    public class AudioSource : Behaviour
    {
        bool playing, paused, timeSet;
        float position, startedAt;
        static int plays;
        internal int playOrder; // for Host.LastPlayed

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }

        float Elapsed { get { return paused || !playing ? position : (float)System.Math.Round(position + Time.unscaledTime - startedAt, 4); } }

        public float time
        {
            get { return clip == null ? 0f : (loop && clip.length > 0f ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length)); }
            set { position = value; startedAt = Time.unscaledTime; timeSet = true; }
        }

        public bool isPlaying
        {
            get { return playing && !paused && clip != null && (loop || Elapsed < clip.length); }
        }

        // Starts at 0, or where time was set since the last Play or Stop.
        public void Play()
        {
            position = timeSet ? position : 0f;
            playing = clip != null;
            paused = timeSet = false;
            startedAt = Time.unscaledTime;
            playOrder = playing ? ++plays : playOrder;
        }

        public void Stop()
        {
            playing = paused = timeSet = false;
            position = 0f;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                position = Elapsed;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startedAt = Time.unscaledTime;
            }
        }
    }

    // Emits nothing, so it is never alive.
    public class ParticleSystem : Component
    {
        public bool IsAlive(bool withChildren = true) { return false; }
        public void Play() { }
        public void Stop() { }
    }
}
