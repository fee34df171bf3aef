/*
 * Renders renderCam's view into a new cubemap at start, in edit mode as well, assigns it to
 * materialToUpdate under materialTextureName, and then disables the camera.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class CubemapRenderer : MonoBehaviour
{

    public UnityEngine.Cubemap cubemap;

    public Camera renderCam;

    public Material materialToUpdate;

    public UpdateMode updateMode = UpdateMode.RenderEveryFrameInEditor;

    [Range(0, 11)] public int textureSizePowerOfTwo = 9;
    public string materialTextureName = "_ReflectionTex";

    public enum UpdateMode
    {
        RenderOnce,
        RenderEveryFrameInEditor
    };

    void Start()
    {
        CreateCubemap();
        RenderToCubemap();

        renderCam.enabled = false;
    }

    void CreateCubemap()
    {
        int textureSize = GetActualTextureSize();

        cubemap = new Cubemap(textureSize, TextureFormat.ARGB32, false);
        // DontSave keeps the generated cubemap out of saved scenes.
        cubemap.hideFlags = HideFlags.DontSave;
        cubemap.name = "Reflections";
        materialToUpdate.SetTexture(materialTextureName, cubemap);
    }

    void RenderToCubemap()
    {
        renderCam.RenderToCubemap(cubemap);
    }

    int GetActualTextureSize()
    {
        // The side length is 2^textureSizePowerOfTwo: the default 9 gives 512, and the 0–11 range
        // spans 1 to 2048.
        return 1 << textureSizePowerOfTwo;
    }
}
