// Stand-in for Unity's Animator: it keeps the parameters that scripts set, and plays the clips that
// a scene gives it. A clip starts when its parameter turns true or its trigger is set, and samples
// its action on the animator (so that a copy of the object animates the copy) from 0 to exactly 1
// over its length, on scaled time or, in UnscaledTime update mode, on unscaled time (so that it
// plays while the game is paused). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Spine = 7
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();

        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> integers = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<Clip> clips = new List<Clip>();
        Dictionary<HumanBodyBones, Transform> bones = new Dictionary<HumanBodyBones, Transform>();

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;

        [Serializable]
        sealed class Clip
        {
            public string parameter;
            public float length;
            public Action<Animator, float> sample;
            public float played = -1f;
        }

        /// <summary>Host: gives this animator a clip that plays when the parameter turns true or is triggered.</summary>
        public void AddClip(string parameter, float length, Action<Animator, float> sample)
        {
            clips.Add(new Clip { parameter = parameter, length = length, sample = sample });
        }

        /// <summary>Host: names the transform of a bone of the character's skeleton.</summary>
        public void SetBone(HumanBodyBones bone, Transform transform)
        {
            bones[bone] = transform;
        }

        public static int StringToHash(string name)
        {
            int hash = 0;
            foreach (char ch in name) hash = unchecked(hash * 31 + ch);
            hashedNames[hash] = name;
            return hash;
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return bones.TryGetValue(humanBoneId, out Transform bone) ? bone : null;
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was) Play(name);
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            floats[name] = dampTime <= 0f ? value : Mathf.Lerp(current, value, Mathf.Clamp01(deltaTime / dampTime));
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }

        public void SetTrigger(string name)
        {
            Play(name);
        }

        public void SetTrigger(int id)
        {
            if (hashedNames.TryGetValue(id, out string name)) SetTrigger(name);
        }

        void Play(string parameter)
        {
            foreach (Clip clip in clips)
            {
                if (clip.parameter == parameter) clip.played = 0f;
            }
        }

        internal override void EngineUpdate()
        {
            foreach (Clip clip in clips)
            {
                if (clip.played < 0f) continue;
                clip.played += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
                bool done = clip.played >= clip.length;
                clip.sample(this, done ? 1f : clip.played / clip.length);
                if (done) clip.played = -1f;
            }
        }
    }
}
