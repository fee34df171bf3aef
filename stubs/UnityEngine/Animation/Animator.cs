// Stand-in for the Unity engine (Animator, AnimatorStateInfo, StateMachineBehaviour): held values
// only. The Animator stores its parameters and the state it was told to play; clips are art and are
// not played, and no controller runs transitions, so a trigger stays set until it is reset.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        string stateName;
        float stateNormalizedTime;

        /// <summary>The name's CRC-32, as Unity hashes parameter and state names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        /// <summary>Also reads a trigger: true while it is set, as in Unity.</summary>
        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(StringToHash(name), out value) && value;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[StringToHash(name)] = false;
        }

        public void SetInteger(string name, int value)
        {
            ints[StringToHash(name)] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[StringToHash(name)] = value;
        }

        /// <summary>Enters the named state at a normalized time; a layer of -1 means the first layer.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            stateNormalizedTime = normalizedTime;
        }

        internal override void OnDisabled()
        {
            // As in Unity, disabling an Animator drops its state and parameter values.
            bools.Clear();
            ints.Clear();
            floats.Clear();
            stateName = null;
            stateNormalizedTime = 0f;
        }
    }

    /// <summary>What the Animator passes to state callbacks; the game reads nothing from it.</summary>
    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
