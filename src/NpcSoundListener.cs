/*
 * Plays one-shot positioned sounds at this character's transform, one public method per cue. Unity
 * animation events call methods by exact name, so these names, lowercase ones included, must not
 * be renamed. Each sound name must match a Master Audio sound group exactly, case included.
 * Nothing is kept to stop a sound once it has started.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class NpcSoundListener : MonoBehaviour
{
    public void chefangry()
    {
    	// Group name is Chefangry, with a lowercase a, unlike most Chef cues.
    	MasterAudio.PlaySound3DAtTransformAndForget("Chefangry", base.transform);
    }

    public void VoNpcHello()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("", base.transform);
    }

    /// <summary>
    /// Plays two groups together; clap2 plays only the clap group.
    /// </summary>
    public void clap1()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("Chefclap", base.transform);
        MasterAudio.PlaySound3DAtTransformAndForget("clap", base.transform);
    }

    public void present()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefPresent", base.transform);
    }

    public void present01()
    {
        // present and present01 play separate groups, ChefPresent and ChefPresent01.
        MasterAudio.PlaySound3DAtTransformAndForget("ChefPresent01", base.transform);
    }

    public void cry()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefCry", base.transform);
    }

    public void facepalm()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefFacePlant", base.transform);
    }

    public void glad()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefGlad", base.transform);
    }

    public void glad2()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefGlad2", base.transform);
    }

    public void glad3()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefGlad3", base.transform);
    }

    public void shakehead()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefShakeHead", base.transform);
    }

    public void goodjob()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefGoodJob", base.transform);
    }

    public void goodjob2()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefGoodJob2", base.transform);
    }

    public void goodjob3()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefGoodJob3", base.transform);
    }

    public void upset()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("Chefupset", base.transform);
    }

    public void moustache()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefMoustache", base.transform);
    }

    public void idle02()
    {
        // Group name is all lowercase here.
        MasterAudio.PlaySound3DAtTransformAndForget("chefidle02", base.transform);
    }

    public void clap2()
    {
        // Shares the clap group that clap1 also plays.
        MasterAudio.PlaySound3DAtTransformAndForget("clap", base.transform);
    }

    public void Whistle()
    {
        // Group name carries an _ingame suffix.
        MasterAudio.PlaySound3DAtTransformAndForget("ChefWhistle_ingame", base.transform);
    }

    /// <summary>
    /// Unlike the Chef cues, this group and the next two have no Chef prefix.
    /// </summary>
    public void Blownose() {
        MasterAudio.PlaySound3DAtTransformAndForget("BlowNose", base.transform);
    }

    public void pickear() {
        MasterAudio.PlaySound3DAtTransformAndForget("PickEar", base.transform);
    }

    public void scratch()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("Scratch", base.transform);
    }

    /// <summary>
    /// Empty, so an event that names it plays nothing.
    /// </summary>
    public void idledummy()
    {
    }

    public void hat()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ChefHat", base.transform);
    }
}
