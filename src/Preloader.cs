using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Asynchronously preloads the given list of resources.
/// </summary>
public class Preloader : MonoBehaviour
{
    // Background tasks
    private List<ResourceRequest> _requests;

    // Jobs completed
    private float _progress;

    // True if all jobs have loaded
    private bool _isDone;

    [SerializeField] private List<string> _resourcePaths = new List<string>();

    [SerializeField] private bool _runOnAwake = true;

    // Action to take after all jobs have completed
    private System.Action _onComplete;

    /// <summary>
    /// Percent of async preload jobs completed.
    /// </summary>
    public float percentComplete
    {
        get
        {
            // Final state
            if (_isDone)
                return 1;

            // Poll for load progress
            else if (_onComplete == null)
                RefreshProgress();
                
            return _progress;
        }
    }


    /// <summary>
    /// Invoked by Unity once per frame.
    /// </summary>
    public void Update()
    {
        // Poll for progress
        if (!_isDone && _onComplete != null)
            RefreshProgress();
    }

    /// <summary>
    /// Asynchronously preload all assets in list.
    /// </summary>
    public void LoadAll()
    {
        _isDone = false;
        int count = _resourcePaths.Count;
        _requests = new List<ResourceRequest>(count);
        for (int index = 0; index < count; index++)
        {
            // Start load and assign descending priority
            ResourceRequest request = Resources.LoadAsync(_resourcePaths[index]);
            // Earlier paths get higher priority. For example, three paths get 3, 2 and 1.
            request.priority = count - index;
            _requests.Add(request);
        }
    }

    /// <summary>
    /// Asynchronously preload all assets in list. Invokes given action when all assets have loaded.
    /// </summary>
    /// <param name="onComplete">Anonymous method to invoke when all assets have finished loading.</param>
    public void LoadAll(System.Action onComplete)
    {
        _onComplete = onComplete;
        _progress = 0;

        LoadAll();
    }

    /// <summary>
    /// Called once per frame until loading is complete. Updates overall progress and invokes pending callback.
    /// </summary>
    private void RefreshProgress()
    {
        _progress = 0;
        // Starts as done and is cleared by any unfinished request. An empty list therefore reports
        // 1 and fires the callback on the first poll.
        _isDone = true;
        foreach (ResourceRequest request in _requests)
        {
            // This request completed
            if (request.isDone)
                _progress++;

            // Still in-progress
            else
            {
                _isDone = false;
                _progress += request.progress;
            }
        }

        // Invoke callback if completed
        if (_isDone)
        {
            _progress = 1;
            if (_onComplete != null)
            {
                // The callback runs once: it is cleared afterwards, and Update stops polling once
                // _isDone is set.
                _onComplete();
                _onComplete = null;
            }
        }

        // Normalize
        else
            _progress /= _requests.Count;
    }

    /// <summary>
    /// Creates a new preloader using the given list of resource paths.
    /// </summary>
    /// <param name="resourcePaths">Resource paths.</param>
    /// <returns>Preloader for given files.</returns>
    public static Preloader Create(List<string> resourcePaths)
    {
        GameObject obj = new GameObject("Preloader");
        Preloader loader = obj.AddComponent<Preloader>();

        loader._resourcePaths = resourcePaths;
        return loader;
    }

    /// <summary>
    /// Creates a new preloader using the assets listed in the given text file.
    /// </summary>
    /// <param name="assetList">Text file where each line is a unique asset path.</param>
    /// <returns>Preloader for given files.</returns>
    public static Preloader Create(TextAsset assetList)
    {
        // Splitting on both CR and LF with empty entries removed handles either line ending and
        // drops blank lines. Lines holding only spaces are kept.
        string[] originalPaths = assetList.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        return Create(new List<string>(originalPaths));
    }
}
