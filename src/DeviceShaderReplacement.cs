/*
 * On Start, when replace_android is set, walks this object and all its descendants and moves every
 * shared material that uses fromShader onto toShader. Materials that already use toShader are also
 * reset to white.
 */
using UnityEngine;

public class DeviceShaderReplacement : MonoBehaviour
{
    //in Editor
    public bool replace_inEditor = false;
    //Iphone OS
    public bool replace_iPhone3GS = false;
    public bool replace_iPhone4 = false;
    public bool replace_iPhone4S = false;
    public bool replace_iPhone5 = false;
    public bool replace_iPodTouch4Gen = false;
    public bool replace_iPodTouch5Gen = false;
    public bool replace_iPad2Gen = false;
    public bool replace_iPad3Gen = false;
    public bool replace_iPad4Gen = false;
    public bool replace_iPadMini1Gen = false;
    //Android OS
    public bool replace_android = false;

    public string fromShader = "Diffuse";
    public string toShader = "Mobile/Diffuse";


    void Start()
    {
        if (replace_android)
        {
            ProcessTransform(transform, fromShader, toShader);
        }
    }

    /// <summary>
    /// Recursive depth-first walk over this transform and its children. Objects without a renderer
    /// are skipped, but their children are still visited.
    /// </summary>
    void ProcessTransform(Transform transform, string fromShader, string toShader)
    {
        if (transform.renderer)
        {
            // Because sharedMaterials is used, the change applies to the material assets
            // themselves, so every other renderer that shares them is affected too.
            foreach (Material material in transform.renderer.sharedMaterials)
            {
                if (material.shader.name == fromShader)
                {
                    material.shader = Shader.Find(toShader);
                    material.color = new Color(1, 1, 1, 1);//work around set _Color because Mobile/Difffuse not allow this field
                }
                else if (material.shader.name == toShader)
                {
                    material.color = new Color(1, 1, 1, 1);//work around set _Color because Mobile/Difffuse not allow this field
                }
            }
        }

        foreach (Transform child in transform)
        {
            ProcessTransform(child, fromShader, toShader);
        }
    }
}
