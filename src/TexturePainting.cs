/*
 * At startup, gives every child object a render texture as its main texture. A dedicated
 * orthographic camera draws that texture by looking at a background plane that shows the child's
 * old texture. Each child also gets a PaintTarget holding that camera's position. The generated
 * cameras and planes are collected in a list and parented afterwards, and the render textures are
 * released when this component is destroyed.
 */
using EvbeDex;
using UnityEngine;
using System.Collections.Generic;

public class TexturePainting : MonoBehaviour
{
    public Material backgroundMaterialTemplate;

    List<GameObject> generatedGameObjects;

    List<RenderTexture> renderTextures;

    /// <summary>
    /// Each rig is placed 2 units further along x than the last, starting at 10, so the rigs sit at
    /// 10, 12, 14 and so on.
    /// </summary>
    Vector3 nextCameraPosition = new Vector3(10, 0, 0);

    void Start()
    {
        generatedGameObjects = new List<GameObject>();
        renderTextures = new List<RenderTexture>();

        foreach (Transform child in transform)
        {
            SetUpForObject(child.gameObject);
        }

        // Parenting happens after the loop so that the loop above visits only the original
        // children.
        foreach (GameObject obj in generatedGameObjects)
        {
            obj.transform.parent = transform;
        }
    }

    void SetUpForObject(GameObject obj)
    {
        Vector3 newCameraPos = nextCameraPosition;
        nextCameraPosition += new Vector3(2, 0, 0);

        // paint canvas for the object whose texture we're manipulating
        MeshRenderer originalRenderer = Find.ComponentOnGameObject<MeshRenderer>(this, obj);
        // Reading material gives this renderer its own material instance, so swapping its main
        // texture below changes only this object.
        Material targetMaterial = originalRenderer.material;

        // 256 by 256 pixels with a 24-bit depth buffer; each texture is kept in the list so
        // OnDestroy can release it.
        RenderTexture renderTexture = new RenderTexture(256, 256, 24);
        renderTexture.name = "RenderTexture for " + obj.name;
        renderTextures.Add(renderTexture);

        // create a camera to paint to
        GameObject cameraGameObj = new GameObject("TextureCamera for " + obj.name);
        cameraGameObj.transform.position = newCameraPos;

        Camera renderCamera = cameraGameObj.AddComponent<Camera>();
        renderCamera.orthographic = true;
        // A half-height of 0.5 makes the camera's view one unit tall.
        renderCamera.orthographicSize = 0.5f;
        renderCamera.targetTexture = renderTexture;

        generatedGameObjects.Add(renderCamera.gameObject);

        // create a background for the object
        GameObject backgroundGameObj = GameObject.CreatePrimitive(PrimitiveType.Plane);
        backgroundGameObj.name = "Background for " + obj.name;
        // Removes the plane's collider so only its renderer is left.
        Destroy(Find.ComponentOnGameObject<Collider>(this, backgroundGameObj));
        backgroundGameObj.transform.position = newCameraPos + Vector3.forward * 2;
        generatedGameObjects.Add(backgroundGameObj);

        MeshRenderer backgroundRenderer = Find.ComponentOnGameObject<MeshRenderer>(this, backgroundGameObj);
        // Each background gets its own copy of the template, so each can show a different texture.
        Material backgroundTargetMaterial = new Material(backgroundMaterialTemplate);
        backgroundTargetMaterial.mainTexture = targetMaterial.mainTexture;
        backgroundRenderer.material = backgroundTargetMaterial;

        // replace the original material's main texture with the camera's output
        targetMaterial.mainTexture = renderTexture;

        // add our custom renderer to the cars
        PaintTarget paintTarget = obj.AddComponent<PaintTarget>();
        // Records where this object's camera sits.
        paintTarget.RenderCameraPosition = newCameraPos;
    }

    void OnDestroy()
    {
        foreach (RenderTexture texture in renderTextures)
        {
            texture.Release();
        }
    }
}
