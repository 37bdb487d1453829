using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base of the animated screens and panels: calls registered actions when a state of the
/// animator begins or ends. Each layer with registered actions is watched once per frame; when
/// its current state changes, the end actions of the old state run, then the begin actions of the
/// new one.
/// </summary>
public class MecanimEventHandler : MonoBehaviour
{
    public const string DEFAULT_LAYER_NAME = "Base Layer";

    public Animator animator;

    private readonly Dictionary<string, Dictionary<int, List<System.Action>>> onStateBegin = new Dictionary<string, Dictionary<int, List<System.Action>>>();
    private readonly Dictionary<string, Dictionary<int, List<System.Action>>> onStateEnd = new Dictionary<string, Dictionary<int, List<System.Action>>>();

    /// <summary>
    /// Hash of the last state seen on each watched layer; a layer seen for the first time has no
    /// old state to end.
    /// </summary>
    private readonly Dictionary<string, int> lastState = new Dictionary<string, int>();

    /// <summary>
    /// Invoked by Unity. Falls back to the animator on this object when none is set.
    /// </summary>
    public virtual void Awake()
    {
        if (!animator)
            animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Calls the action each time the named state becomes current on the layer.
    /// </summary>
    public void RegisterOnStateBegin(System.Action callback, string stateName, string layerName = DEFAULT_LAYER_NAME)
    {
        Actions(onStateBegin, layerName, stateName).Add(callback);
    }

    /// <summary>
    /// Stops calling an action registered with <see cref="RegisterOnStateBegin"/>.
    /// </summary>
    public void UnRegisterOnStateBegin(System.Action callback, string stateName, string layerName = DEFAULT_LAYER_NAME)
    {
        Actions(onStateBegin, layerName, stateName).Remove(callback);
    }

    /// <summary>
    /// Calls the action each time the named state stops being current on the layer.
    /// </summary>
    public void RegisterOnStateEnd(System.Action callback, string stateName, string layerName = DEFAULT_LAYER_NAME)
    {
        Actions(onStateEnd, layerName, stateName).Add(callback);
    }

    private static List<System.Action> Actions(Dictionary<string, Dictionary<int, List<System.Action>>> table, string layerName, string stateName)
    {
        return Actions(table, layerName, Animator.StringToHash(stateName));
    }

    private static List<System.Action> Actions(Dictionary<string, Dictionary<int, List<System.Action>>> table, string layerName, int stateHash)
    {
        Dictionary<int, List<System.Action>> layer;
        if (!table.TryGetValue(layerName, out layer))
            table[layerName] = layer = new Dictionary<int, List<System.Action>>();
        List<System.Action> actions;
        if (!layer.TryGetValue(stateHash, out actions))
            layer[stateHash] = actions = new List<System.Action>();
        return actions;
    }

    /// <summary>
    /// Invoked by Unity once per frame.
    /// </summary>
    private void Update()
    {
        List<string> layers = new List<string>(onStateBegin.Keys);
        foreach (string layerName in onStateEnd.Keys)
            if (!layers.Contains(layerName))
                layers.Add(layerName);

        foreach (string layerName in layers)
        {
            int layerIndex = animator.GetLayerIndex(layerName);
            if (layerIndex < 0)
                continue;
            int state = animator.GetCurrentAnimatorStateInfo(layerIndex).shortNameHash;
            int previous;
            bool seen = lastState.TryGetValue(layerName, out previous);
            if (seen && state == previous)
                continue;
            lastState[layerName] = state;

            // Copies, since the actions often unregister themselves
            if (seen)
                foreach (System.Action action in new List<System.Action>(Actions(onStateEnd, layerName, previous)))
                    action();
            foreach (System.Action action in new List<System.Action>(Actions(onStateBegin, layerName, state)))
                action();
        }
    }
}
