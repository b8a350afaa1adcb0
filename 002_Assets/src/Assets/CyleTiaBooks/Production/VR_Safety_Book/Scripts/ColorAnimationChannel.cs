/*
 * Pins the material's color to the public mainColorVector. Start seeds the vector from the
 * renderer's material color, and each Update writes it back whenever the two differ.
 */
using UnityEngine;
//using CyleTia.Resources;

public class ColorAnimationChannel : MonoBehaviour
{
    public Vector4 mainColorVector;
    public Material material;
    private MeshRenderer meshRenderer;

    void Start()
    {

        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            // Reading MeshRenderer.material gives this renderer its own material instance, so
            // other objects sharing the material keep their color.
            material = meshRenderer.material;
        }

        mainColorVector = new Vector4(material.color.r, material.color.g, material.color.b, material.color.a);
    }

    public void Update()
    {
        if (null != material)
        {
            Vector4 newVector4 = new Vector4(material.color.r, material.color.g, material.color.b, material.color.a);
            // Any outside change to the material color is overwritten next frame.
            if (!mainColorVector.Equals(newVector4))
            {
                material.SetColor("_Color", mainColorVector);
            }
        }
    }

}
