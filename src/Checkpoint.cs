/*
 * Trigger volume that takes its index from its object name and reports what enters it. Every
 * entering collider fires the event with its tag and this checkpoint. Only colliders tagged Player
 * also fire the single player callback.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public delegate void OnCheckpointHit(string tag, Checkpoint cp);
    private event OnCheckpointHit onCheckpointHit;

    System.Action<Checkpoint> onPlayerHitCallback;

    /// <summary>
    /// Set only from the parsed name, so it stays 0 when the name fails to parse.
    /// </summary>
    public int index { get; private set; }

	void Awake ()
    {
        int parsedIndex;
	    if (TryParseName(name, out parsedIndex))
	    {
	        index = parsedIndex;
	    }
	    else
        {
            Debug.LogException(new UnityException("ERROR! Found a checkpoint that doesn't have the correct naming format. It needs to be called 'Checkpoint (x)' where x will be parsed as an integer and used as the index of the checkpoint."));
            // Pauses the editor so a misnamed checkpoint is noticed at once.
            Debug.Break();
        }
    }
	
    /// <summary>
    /// Replaces any earlier callback instead of adding to it, unlike the event below, which can
    /// hold many handlers.
    /// </summary>
    public void SetPlayerHitCallback(System.Action<Checkpoint> newOnPlayerHitCallback)
    {
        onPlayerHitCallback = newOnPlayerHitCallback;
    }

    public void AddCheckpointHitCallback(OnCheckpointHit newOnCheckpointHit)
    {
        onCheckpointHit += newOnCheckpointHit;
    }

    public void RemoveCheckpointHitCallback(OnCheckpointHit oldOnCheckpointHit)
    {
        onCheckpointHit -= oldOnCheckpointHit;
    }

    /// <summary>
    /// Splits on both parentheses and parses the second piece, e.g. "Checkpoint (3)" gives
    /// "Checkpoint ", "3" and an empty piece, so index 3. A name without parentheses gives one
    /// piece and returns false, and non-numeric content also returns false with index 0.
    /// </summary>
    public static bool TryParseName(string name, out int index)
    {
        index = 0;
        var splitName = name.Split("()".ToCharArray());
        if (splitName.Length < 2)
        {
            return false;
        }
        int sectionIndex;
        var result = int.TryParse(splitName[1], out sectionIndex);
        if (result)
        {
            index = sectionIndex;
        }
        return result;
    }

    void OnTriggerEnter(Collider other)
    {
        if (onCheckpointHit != null)
            onCheckpointHit(other.tag, this);

        if (other.CompareTag("Player") && onPlayerHitCallback != null)
        {
            onPlayerHitCallback(this);
        }
    }
}
