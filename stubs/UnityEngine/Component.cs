// Stand-in for Unity's Component, Behaviour and MonoBehaviour: components find each other through
// their GameObject, Behaviours can be enabled or disabled, and MonoBehaviours run coroutines and
// invoked methods on the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enableCalled;
        // The frame-message pass (Engine) during which this was enabled: as in Unity, a behaviour
        // enabled during a pass joins that message from the next frame on.
        [NonSerialized] internal int enabledInPass;

        // Hooks for the engine's own components (animation, physics, audio), run with the messages.
        internal virtual void EngineAwake()
        {
        }

        internal virtual void EngineEnable()
        {
        }

        internal virtual void EngineDisable()
        {
        }

        internal virtual void EngineDestroy()
        {
        }

        internal virtual void EngineUpdate()
        {
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string otherTag)
        {
            return owner.CompareTag(otherTag);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            owner.GetComponentsInChildren(results);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.BroadcastMessage(methodName, parameter, options);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && owner != null && owner.activeInHierarchy; }
        }

        internal void CopyEnabled(Behaviour from)
        {
            isEnabled = from.isEnabled;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool listedAsInvoker;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<Invocation> invocations = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Messages.Find(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return StartCoroutine((IEnumerator)method.Invoke(this, args));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            coroutines.FindAll(c => c.routine == routine).ForEach(c => c.Stop());
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }


        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        /// <summary>
        /// A name with no matching method is skipped without a message when it falls due, because
        /// Messages.Call just returns false; Unity logs an error that the method couldn't be
        /// called.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            invocations.Add(new Invocation(methodName, Time.time + time, -1f));
            Engine.NoteInvocations(this);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Invocation(methodName, Time.time + time, repeatRate));
            Engine.NoteInvocations(this);
        }




    }

    internal sealed class Invocation
    {
        public readonly string methodName;
        public float dueTime;
        public readonly float repeatRate;

        public Invocation(string methodName, float dueTime, float repeatRate)
        {
            this.methodName = methodName;
            this.dueTime = dueTime;
            this.repeatRate = repeatRate;
        }
    }
}
