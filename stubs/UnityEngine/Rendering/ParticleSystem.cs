// Stand-in for Unity's ParticleSystem: no particles are made, but the system keeps Unity's play
// state over scaled time. Play starts emitting (this system and the ones below it); a looping system
// emits until Stop, a one-shot one for main.duration; after emitting stops, the last particles live
// on for main.startLifetimeMultiplier seconds, and only then is the system stopped (isPlaying false,
// isStopped true). With main.playOnAwake the system plays whenever its object becomes active, and
// it is stopped and cleared when the object is deactivated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemScalingMode
    {
        Hierarchy = 0,
        Local = 1
    }

    public class ParticleSystem : Component
    {
        enum State
        {
            Stopped,
            Emitting,
            Finishing
        }

        float systemDuration = 5f;
        bool looping = true;
        float lifetime = 5f;
        bool awakePlay = true;
        ParticleSystemScalingMode scaling = ParticleSystemScalingMode.Local;

        [NonSerialized] State state;
        [NonSerialized] float clock;
        [NonSerialized] bool reactivated;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            /// <summary>Seconds that one cycle of emission lasts (set by the host as the asset would).</summary>
            public float duration
            {
                get { return system.systemDuration; }
                set { system.systemDuration = Math.Max(value, 0.05f); }
            }

            /// <summary>Host: whether emission repeats (the asset's Looping box).</summary>
            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }

            /// <summary>Host: how long each particle lives, in seconds (the asset's Start Lifetime).</summary>
            public float startLifetimeMultiplier
            {
                get { return system.lifetime; }
                set { system.lifetime = Math.Max(value, 0f); }
            }

            public bool playOnAwake
            {
                get { return system.awakePlay; }
                set { system.awakePlay = value; }
            }

            public ParticleSystemScalingMode scalingMode
            {
                get { return system.scaling; }
                set { system.scaling = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        /// <summary>The same setting as main.scalingMode (an older way to reach it).</summary>
        public ParticleSystemScalingMode scalingMode
        {
            get { return scaling; }
            set { scaling = value; }
        }

        /// <summary>True from Play until emission has ended and the last particles have died.</summary>
        public bool isPlaying
        {
            get
            {
                CatchUpActivation();
                return state != State.Stopped;
            }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        /// <summary>Starts this system and the active systems below it; a system that is already emitting goes on.</summary>
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>()) system.PlayOne();
        }

        /// <summary>Stops emitting in this system and the active systems below it; their particles die out.</summary>
        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>()) system.StopOne();
        }

        void PlayOne()
        {
            CatchUpActivation();
            if (state == State.Emitting) return;
            state = State.Emitting;
            clock = 0f;
        }

        void StopOne()
        {
            CatchUpActivation();
            if (state != State.Emitting) return;
            state = State.Finishing;
            clock = 0f;
        }

        /// <summary>
        /// The engine tells components (not only behaviours) when their object is deactivated, but
        /// only behaviours when it is active again; so a system that was deactivated does what its
        /// activation would have done the first time it is used or updated while active.
        /// </summary>
        void CatchUpActivation()
        {
            if (!reactivated || gameObject == null || !gameObject.activeInHierarchy) return;
            reactivated = false;
            Activated();
        }

        void Activated()
        {
            state = State.Stopped;
            if (awakePlay) PlayOne();
        }

        internal override void EngineEnable()
        {
            reactivated = false;
            Activated();
        }

        internal override void EngineDisable()
        {
            state = State.Stopped;
            reactivated = true;
        }

        internal override void EngineUpdate()
        {
            CatchUpActivation();
            if (state == State.Stopped) return;
            clock += Time.deltaTime;
            if (state == State.Emitting && !looping && clock >= systemDuration)
            {
                clock -= systemDuration;
                state = State.Finishing;
            }
            if (state == State.Finishing && clock >= lifetime) state = State.Stopped;
        }
    }
}
