// Stand-in for the Unity engine (UnityEngine): particles, animation and audio as state holders. Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    // Particles are not simulated: the system records its settings and whether it is playing.
    public sealed class ParticleSystem : Component
    {
        internal bool playing;
        internal bool paused;
        internal MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
        internal MinMaxCurve startSpeedValue = new MinMaxCurve(5f);
        internal MinMaxCurve startSizeValue = new MinMaxCurve(1f);
        internal MinMaxCurve startLifetimeValue = new MinMaxCurve(5f);
        internal MinMaxCurve startRotationValue = new MinMaxCurve(0f);
        internal MinMaxCurve gravityModifierValue = new MinMaxCurve(0f);
        internal float durationValue = 5f;
        internal bool loopValue = true;
        internal bool playOnAwakeValue = true;
        internal float simulationSpeedValue = 1f;
        internal int maxParticlesValue = 1000;
        internal ParticleSystemSimulationSpace simulationSpaceValue;
        internal bool velocityEnabled;
        internal MinMaxCurve velocityX = new MinMaxCurve(0f);
        internal MinMaxCurve velocityY = new MinMaxCurve(0f);
        internal MinMaxCurve velocityZ = new MinMaxCurve(0f);
        internal bool emissionEnabled = true;
        internal MinMaxCurve rateOverTimeValue = new MinMaxCurve(10f);
        internal MinMaxCurve rateOverDistanceValue = new MinMaxCurve(0f);
        internal int emittedCount;

        public bool isPlaying { get { return playing; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused; } }
        public bool isEmitting { get { return playing && emissionEnabled; } }
        public int particleCount { get { return emittedCount; } }
        public float time { get; set; }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.playing) ps.time = 0f;
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = false;
                ps.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.emittedCount = 0;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.playing)
                {
                    ps.playing = false;
                    ps.paused = true;
                }
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.emittedCount = 0;
        }

        public void Emit(int count)
        {
            emittedCount = Math.Min(maxParticlesValue, emittedCount + Math.Max(0, count));
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.playing || ps.emittedCount > 0) return true;
            }
            return false;
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.time = restart ? t : ps.time + t;
        }

        private List<ParticleSystem> Systems(bool withChildren)
        {
            var list = new List<ParticleSystem> { this };
            if (withChildren && go != null)
            {
                foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (!ReferenceEquals(ps, this)) list.Add(ps);
                }
            }
            return list;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_ConstantMin;
            private float m_ConstantMax;
            private AnimationCurve m_CurveMin;
            private AnimationCurve m_CurveMax;
            private float m_CurveMultiplier;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = constant;
                m_ConstantMax = constant;
                m_CurveMin = null;
                m_CurveMax = null;
                m_CurveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
                m_ConstantMax = max;
                m_CurveMin = null;
                m_CurveMax = null;
                m_CurveMultiplier = 1f;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_ConstantMin = 0f;
                m_ConstantMax = 0f;
                m_CurveMin = null;
                m_CurveMax = curve;
                m_CurveMultiplier = multiplier;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }

            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time) * m_CurveMultiplier;
                    default:
                        float a = m_CurveMin == null ? 0f : m_CurveMin.Evaluate(time);
                        float b = m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time);
                        return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode m_Mode;
            private Color m_ColorMin;
            private Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMin = color;
                m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
                m_ColorMax = max;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }

            public Color Evaluate(float time) { return Evaluate(time, 1f); }

            public Color Evaluate(float time, float lerpFactor)
            {
                return m_Mode == ParticleSystemGradientMode.Color ? m_ColorMax : Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // Module views write straight through to their particle system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient startColor { get { return ps.startColorValue; } set { ps.startColorValue = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeedValue; } set { ps.startSpeedValue = value; } }
            public MinMaxCurve startSize { get { return ps.startSizeValue; } set { ps.startSizeValue = value; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetimeValue; } set { ps.startLifetimeValue = value; } }
            public MinMaxCurve startRotation { get { return ps.startRotationValue; } set { ps.startRotationValue = value; } }
            public MinMaxCurve gravityModifier { get { return ps.gravityModifierValue; } set { ps.gravityModifierValue = value; } }
            public float startSpeedMultiplier { get { return ps.startSpeedValue.constant; } set { ps.startSpeedValue = new MinMaxCurve(value); } }
            public float startSizeMultiplier { get { return ps.startSizeValue.constant; } set { ps.startSizeValue = new MinMaxCurve(value); } }
            public float startLifetimeMultiplier { get { return ps.startLifetimeValue.constant; } set { ps.startLifetimeValue = new MinMaxCurve(value); } }
            public float duration { get { return ps.durationValue; } set { ps.durationValue = value; } }
            public bool loop { get { return ps.loopValue; } set { ps.loopValue = value; } }
            public bool playOnAwake { get { return ps.playOnAwakeValue; } set { ps.playOnAwakeValue = value; } }
            public float simulationSpeed { get { return ps.simulationSpeedValue; } set { ps.simulationSpeedValue = value; } }
            public int maxParticles { get { return ps.maxParticlesValue; } set { ps.maxParticlesValue = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.simulationSpaceValue; } set { ps.simulationSpaceValue = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTimeValue; } set { ps.rateOverTimeValue = value; } }
            public float rateOverTimeMultiplier { get { return ps.rateOverTimeValue.constant; } set { ps.rateOverTimeValue = new MinMaxCurve(value); } }
            public MinMaxCurve rateOverDistance { get { return ps.rateOverDistanceValue; } set { ps.rateOverDistanceValue = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem ps;

            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.velocityEnabled; } set { ps.velocityEnabled = value; } }
            public MinMaxCurve x { get { return ps.velocityX; } set { ps.velocityX = value; } }
            public MinMaxCurve y { get { return ps.velocityY; } set { ps.velocityY = value; } }
            public MinMaxCurve z { get { return ps.velocityZ; } set { ps.velocityZ = value; } }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    // Legacy animation: remembers which clip plays; a clip with a known length stops playing after it (unless it loops).
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private string playingName;
        private double playStart;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                clips.TryGetValue(name, out AnimationClip c);
                return c == null && (clip == null || clip.name != name) ? null : new AnimationState(name, c ?? clip) { enabled = IsPlaying(name) };
            }
        }

        public int GetClipCount() { return clips.Count; }

        public void AddClip(AnimationClip newClip, string newName)
        {
            clips[newName] = newClip;
        }

        public void RemoveClip(string clipName) { clips.Remove(clipName); }

        public AnimationClip GetClip(string name)
        {
            return clips.TryGetValue(name, out AnimationClip c) ? c : null;
        }

        public bool isPlaying { get { return playingName != null && StillRunning(); } }

        public bool Play()
        {
            string n = clip != null ? clip.name : playingName;
            if (n == null)
            {
                foreach (string k in clips.Keys)
                {
                    n = k;
                    break;
                }
            }
            return n != null && Play(n);
        }

        public bool Play(string animation)
        {
            if (animation == null) return false;
            playingName = animation;
            playStart = Time.timeAsDouble;
            return true;
        }

        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }

        public void Stop() { playingName = null; }

        public void Stop(string name)
        {
            if (playingName == name) playingName = null;
        }

        public void Rewind() { playStart = Time.timeAsDouble; }
        public void Sample() { }

        public bool IsPlaying(string name) { return playingName == name && StillRunning(); }

        // Name of the clip last played (host-facing helper, not in Unity).
        public string CurrentClipName { get { return playingName; } }

        private bool StillRunning()
        {
            AnimationClip c = GetClip(playingName) ?? (clip != null && clip.name == playingName ? clip : null);
            if (c == null) return true;
            WrapMode mode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
            return Time.timeAsDouble - playStart < c.length;
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    // State holder: parameters and the state last asked to play.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string CurrentStateName { get; private set; }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
        public void Play(string stateName) { CurrentStateName = stateName; }
        public void Play(string stateName, int layer) { CurrentStateName = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { CurrentStateName = stateName; }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { CurrentStateName = stateName; }
        public void Rebind() { triggers.Clear(); }
        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }

    // Nothing is heard: a source plays for its clip's length (forever when looping) in game time.
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private double playStart;
        private float pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (loop || clip == null || clip.length <= 0f) return true;
                return (Time.timeAsDouble - playStart) * Math.Abs(pitch) < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!playing) return 0f;
                if (paused) return pausedAt;
                float t = (float)(Time.timeAsDouble - playStart) * Math.Abs(pitch);
                return clip != null && clip.length > 0f && loop ? t % clip.length : t;
            }
            set { playStart = Time.timeAsDouble - value; }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            playStart = Time.timeAsDouble;
        }

        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); playStart += delay; }
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedAt = time;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            playStart = Time.timeAsDouble - pausedAt;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
