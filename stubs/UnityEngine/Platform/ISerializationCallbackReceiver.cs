// Stand-in for the Unity engine (ISerializationCallbackReceiver): the hooks a script gets around
// serialization.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
