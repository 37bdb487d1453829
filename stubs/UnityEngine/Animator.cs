// Stand-in for Unity's Animator and the controller it plays, in the plainest form that reaches
// the game's states: layers with weights, states with a length, transitions on trigger, bool and
// int conditions (from a state or from any state) and exit-time transitions. A state may list
// objects that are shown only while it is current, standing in for clips that animate visibility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorConditionMode { If, IfNot, Equals }

    [Serializable]
    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;

        public static AnimatorCondition If(string parameter) { return new AnimatorCondition { mode = AnimatorConditionMode.If, parameter = parameter }; }
        public static AnimatorCondition IfNot(string parameter) { return new AnimatorCondition { mode = AnimatorConditionMode.IfNot, parameter = parameter }; }
        public static AnimatorCondition Equals(string parameter, int value)
        {
            return new AnimatorCondition { mode = AnimatorConditionMode.Equals, parameter = parameter, threshold = value };
        }

        internal bool Holds(Dictionary<string, float> parameters)
        {
            parameters.TryGetValue(parameter, out float v);
            switch (mode)
            {
                case AnimatorConditionMode.If: return v != 0;
                case AnimatorConditionMode.IfNot: return v == 0;
                default: return v == threshold;
            }
        }
    }

    [Serializable]
    public class AnimatorStateTransition
    {
        public string destination;
        public bool hasExitTime;
        public List<AnimatorCondition> conditions = new List<AnimatorCondition>();
    }

    [Serializable]
    public class AnimatorState
    {
        public string name;
        public float length;
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
        public List<GameObject> shownObjects = new List<GameObject>();

        /// <summary>Leaves for the destination when every condition holds.</summary>
        public AnimatorState AddTransition(string destination, params AnimatorCondition[] conditions)
        {
            transitions.Add(new AnimatorStateTransition { destination = destination, conditions = conditions.ToList() });
            return this;
        }

        /// <summary>Leaves for the destination once the state has played its length.</summary>
        public AnimatorState AddExitTransition(string destination)
        {
            transitions.Add(new AnimatorStateTransition { destination = destination, hasExitTime = true });
            return this;
        }
    }

    [Serializable]
    public class AnimatorControllerLayer
    {
        public string name;
        public float defaultWeight = 1;
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();

        /// <summary>The first state added is the default one.</summary>
        public AnimatorState AddState(string name, float length = 0, params GameObject[] shown)
        {
            AnimatorState state = new AnimatorState { name = name, length = length, shownObjects = shown.ToList() };
            states.Add(state);
            return state;
        }

        public void AddAnyStateTransition(string destination, params AnimatorCondition[] conditions)
        {
            anyStateTransitions.Add(new AnimatorStateTransition { destination = destination, conditions = conditions.ToList() });
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal float time;

        public float length { get; internal set; }
        public int shortNameHash { get { return Animator.StringToHash(name ?? ""); } }
        public float normalizedTime { get { return length > 0 ? time / length : (time > 0 ? 1 : 0); } }
    }

    public class Animator : Behaviour
    {
        public List<AnimatorControllerLayer> layers = new List<AnimatorControllerLayer>();

        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();
        AnimatorState[] current = new AnimatorState[0];
        float[] timeInState = new float[0];
        float[] weights = new float[0];

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public AnimatorControllerLayer AddLayer(string name, float weight = 1)
        {
            AnimatorControllerLayer layer = new AnimatorControllerLayer { name = name, defaultWeight = weight };
            layers.Add(layer);
            return layer;
        }

        /// <summary>Activation puts every layer back in its default state, and the parameters back to their defaults.</summary>
        void OnEnable()
        {
            parameters.Clear();
            current = new AnimatorState[layers.Count];
            timeInState = new float[layers.Count];
            weights = layers.Select(l => l.defaultWeight).ToArray();
            for (int i = 0; i < layers.Count; i++)
                current[i] = layers[i].states.FirstOrDefault();
            ApplyShown();
        }

        void EnsureLayers()
        {
            if (current.Length != layers.Count)
                OnEnable();
        }

        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        /// <summary>A trigger stays set until a transition that tests it is taken.</summary>
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            parameters[name] = 1;
        }


        public int GetLayerIndex(string layerName) { return layers.FindIndex(l => l.name == layerName); }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            EnsureLayers();
            weights[layerIndex] = weight;
            ApplyShown();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureLayers();
            AnimatorState state = current[layerIndex];
            return new AnimatorStateInfo { name = state?.name, length = state?.length ?? 0, time = timeInState[layerIndex] };
        }

        /// <summary>Jumps to the named state on the first layer that has it; a warning if none has.</summary>
        public void Play(string stateName)
        {
            EnsureLayers();
            for (int i = 0; i < layers.Count; i++)
            {
                AnimatorState state = layers[i].states.Find(s => s.name == stateName);
                if (state != null)
                {
                    Enter(i, state);
                    return;
                }
            }
            Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName + " on " + name);
        }

        void Enter(int layer, AnimatorState state)
        {
            current[layer] = state;
            timeInState[layer] = 0;
            ApplyShown();
        }

        /// <summary>One frame: time passes, then each layer takes at most one transition.</summary>
        internal void Advance(float deltaTime)
        {
            EnsureLayers();
            for (int i = 0; i < layers.Count; i++)
            {
                AnimatorState state = current[i];
                if (state == null)
                    continue;
                timeInState[i] += deltaTime;
                AnimatorStateTransition taken = layers[i].anyStateTransitions.FirstOrDefault(t => t.destination != state.name && Allows(t, state, i))
                    ?? state.transitions.FirstOrDefault(t => Allows(t, state, i));
                if (taken == null)
                    continue;
                foreach (AnimatorCondition c in taken.conditions)
                    if (triggers.Contains(c.parameter))
                        parameters[c.parameter] = 0;
                AnimatorState next = layers[i].states.Find(s => s.name == taken.destination);
                if (next != null)
                    Enter(i, next);
            }
        }

        bool Allows(AnimatorStateTransition t, AnimatorState state, int layer)
        {
            if (t.hasExitTime && timeInState[layer] < state.length)
                return false;
            return t.conditions.All(c => c.Holds(parameters));
        }

        void ApplyShown()
        {
            Dictionary<GameObject, bool> shown = new Dictionary<GameObject, bool>();
            for (int i = 0; i < layers.Count; i++)
                foreach (AnimatorState state in layers[i].states)
                    foreach (GameObject go in state.shownObjects)
                    {
                        bool on = state == current[i] && (i == 0 || weights[i] > 0);
                        shown[go] = shown.TryGetValue(go, out bool before) ? before || on : on;
                    }
            foreach (KeyValuePair<GameObject, bool> pair in shown)
                if (pair.Key)
                    pair.Key.SetActive(pair.Value);
        }

        internal string Describe()
        {
            EnsureLayers();
            return string.Join(", ", layers.Select((l, i) => l.name + ": " + (current[i]?.name ?? "-") + (i > 0 ? " (weight " + weights[i] + ")" : "")));
        }
    }
}
