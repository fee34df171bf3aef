/*
 * Lets only one object per uniqueKey stay alive. Awake registers the key in a static set and
 * destroys the game object at once if the key was already there. OnDestroy frees the key only for
 * the instance that registered it, so a later copy can take its place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Destroys this object if another instance of it is currently part of the game.
/// Ues this to make sure only one instance of pre-existing objects are spawned (eg. Framework or UI canvases)
/// </summary>
public class DestroyIfDuplicate : MonoBehaviour
{
    /// <summary>
    /// Static, so keys stay registered across scene loads until their owning instance is destroyed.
    /// </summary>
    private static HashSet<string> existingObjects = new HashSet<string>();

    [Tooltip("For keeping track of whether an object already exists. For one key, there will be only one game object")]
    [SerializeField]
    private string uniqueKey = Guid.NewGuid().ToString();

    private bool isAllowedInstance;

    void Awake()
    {
        // HashSet.Add returns false when the key is already present, which marks this object as a
        // duplicate.
        isAllowedInstance = existingObjects.Add(uniqueKey);
        if (!isAllowedInstance)
        {
            Debug.LogFormat("Duplicate instance of {0} - destroying it", this);
            DestroyImmediate(this.gameObject);
        }
    }

    void OnDestroy()
    {
        // A destroyed duplicate never registered the key, so it must not remove the original's
        // entry.
        if (isAllowedInstance)
        {
            Debug.LogFormat("Removed the one and only instance of {0}", this);
            existingObjects.Remove(uniqueKey);
        }
    }

    public override string ToString()
    {
        return base.ToString() + " with key \"" + uniqueKey + "\"";
    }
}
