// Stand-in for the Master Audio plugin (DarkTonic.MasterAudio): no sound; every call is accepted
// and does nothing audible.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySound(string sType)
        {
        }

        public static bool PlaySoundAndForget(string sType)
        {
            return true;
        }

        public static bool PlaySound3DAndForget(string sType)
        {
            return true;
        }

        public static void PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f,
            float? pitch = null, float delaySoundTime = 0f)
        {
        }

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f,
            float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return true;
        }

        public static void PlaySound3DFollowTransform(string sType, Transform sourceTrans = null)
        {
        }

        public static void FadeOutAllOfSound(string sType, float fadeTime)
        {
        }

        public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
        {
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
        }

        public static void FireCustomEvent(string customEventName, Vector3 originPoint, bool logDupe = true)
        {
        }

        public static void StartPlaylist(string playlistName)
        {
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
        }
    }

    /// <summary>A sound group object under the Master Audio root.</summary>
    public class MasterAudioGroup : MonoBehaviour
    {
    }

    /// <summary>Plays the sounds set up for named events on its object; here it plays none.</summary>
    public class EventSounds : MonoBehaviour
    {
        public void ReceiveEvent(string customEventName, Vector3 originPoint)
        {
        }
    }

    /// <summary>Inspector hint: the string field names a sound group.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SoundGroupAttribute : Attribute
    {
    }
}
