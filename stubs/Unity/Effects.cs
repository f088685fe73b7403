// Stand-in for the Unity engine (UnityEngine): particles and animation as state holders. Not the real engine; it lets the game's code run.
using System;

namespace UnityEngine
{
    // Particles are not simulated: the system records its settings and whether it is playing.
    public sealed class ParticleSystem : Component
    {
        internal bool playing;
        internal MinMaxGradient startColorValue = new MinMaxGradient(Color.white, Color.white);
        internal MinMaxCurve velocityX;
        internal MinMaxCurve velocityY;
        internal MinMaxCurve velocityZ;

        public bool isPlaying { get { return playing; } }
        public MainModule main { get { return new MainModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }

        [Serializable]
        public struct MinMaxCurve
        {
            internal float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }

            public Color colorMin { get; }
            public Color colorMax { get; }
        }

        // Module views write straight through to their particle system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient startColor { get { return ps.startColorValue; } set { ps.startColorValue = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem ps;

            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxCurve x { get { return ps.velocityX; } set { ps.velocityX = value; } }
            public MinMaxCurve y { get { return ps.velocityY; } set { ps.velocityY = value; } }
            public MinMaxCurve z { get { return ps.velocityZ; } set { ps.velocityZ = value; } }
        }
    }

    // Legacy animation: remembers which clip was last asked to play.
    public class Animation : Behaviour
    {
        private string playingName;

        public bool Play(string animation)
        {
            playingName = animation;
            return animation != null;
        }
    }
}
