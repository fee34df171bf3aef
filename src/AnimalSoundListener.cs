using UnityEngine;

public class AnimalSoundListener : MonoBehaviour {

    // receiver for "SheepLeap" callback on "AnimalSoundListener"
    public void SheepLeapCallBack()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Sheep", transform);
    }
}
