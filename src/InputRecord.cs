/*
 * Stores timestamped GarteTro input snapshots and replays them against a clock. Records live in a
 * List at runtime and are copied to an array for serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Records and plays back a series of input states.
public class InputRecord : MonoBehaviour, ISerializationCallbackReceiver {

    [Serializable]
    public struct Record {
        public float timestamp;
        public GarteTro.InputState state;
    }
    
    List<Record> records;
    [SerializeField] Record[] serializableRecords;

    int playbackIndex;

    public void Store(float timestamp, GarteTro.InputState state) {
        if (records.Count > 0) {
            Record last = records[records.Count-1];
        }

        Record r = new Record { timestamp = timestamp, state = state };
        records.Add(r);
    }

    public GarteTro.InputState AdvancePlayback(float toTime) {
        GarteTro.InputState result = new GarteTro.InputState();
        // Takes in every record due by toTime. Orientation and touch come from the last one, while
        // buttons are ORed so a press shorter than a frame survives: Click at 1.00 and none at
        // 1.01, with toTime 1.02, yields Click. If no record is due, a default state is returned.
        while (playbackIndex < records.Count && records[playbackIndex].timestamp <= toTime) {
            GarteTro.InputState s = records[playbackIndex].state;
            result.orientation = s.orientation;
            result.touchPos = s.touchPos;
            result.buttons = (GarteTro.Button)((byte)result.buttons | (byte)s.buttons);
            playbackIndex++;
        }
        return result;
    }

    public void Clear() {
        records = new List<Record>();
        playbackIndex = 0;
    }

    public void Rewind() {
        playbackIndex = 0;
    }

    /// <summary>
    /// The list is not serialized itself, so it is copied into the array before saving and rebuilt
    /// from it after loading.
    /// </summary>
    public void OnBeforeSerialize() {
        if (records == null)  {
            serializableRecords = new Record[0];
        } else {
            serializableRecords = records.ToArray();
        }
    }
    public void OnAfterDeserialize() {
        records = new List<Record>(serializableRecords);
    }
}
