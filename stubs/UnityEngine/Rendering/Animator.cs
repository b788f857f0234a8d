// Stand-in for the Unity engine: an animator that keeps its parameters and times its current state.
// Each change of a parameter and each Play starts a new state and raises ParameterChanged, so the host can send
// the animation events that state would send; the state counts as done after StateLength seconds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();
        private float stateStart = Time.time;
        private float stateStartNormalized;
        private int stateHash;

        // Host-settable: the length of every state in seconds.
        public float StateLength = 1f;

        // Host: (animator, parameter name or "Play", new value); for Play the value is the state name or hash given.
        public static event Action<Animator, string, object> ParameterChanged;

        public float speed { get; set; } = 1f;

        public void SetInteger(string name, int value) => Change(name, value, 0);

        public int GetInteger(string name) => parameters.TryGetValue(name, out object value) && value is int i ? i : 0;

        public void SetBool(string name, bool value) => Change(name, value, false);

        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && value is bool b && b;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            stateHash = stateNameHash;
            StartState("Play", stateNameHash, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float elapsed = Time.time - stateStart;
            float normalized = stateStartNormalized + (StateLength > 0f ? elapsed * speed / StateLength : 1f);
            return new AnimatorStateInfo(normalized, stateHash, StateLength);
        }

        private void Change(string name, object value, object unsetValue)
        {
            object old = parameters.TryGetValue(name, out object stored) ? stored : unsetValue;
            parameters[name] = value;
            if (!Equals(old, value))
            {
                StartState(name, value);
            }
        }

        private void StartState(string name, object value, float normalizedTime = 0f)
        {
            stateStart = Time.time;
            stateStartNormalized = normalizedTime;
            ParameterChanged?.Invoke(this, name, value);
        }

        internal override void OnCloned(Func<object, object> remap)
        {
            parameters = new Dictionary<string, object>(parameters);
            stateStart = Time.time;
            stateStartNormalized = 0f;
        }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float normalizedTime, int hash, float length)
        {
            this.normalizedTime = normalizedTime;
            fullPathHash = hash;
            shortNameHash = hash;
            this.length = length;
        }

        public float normalizedTime { get; }

        public int fullPathHash { get; }

        public int shortNameHash { get; }

        public float length { get; }
    }
}
