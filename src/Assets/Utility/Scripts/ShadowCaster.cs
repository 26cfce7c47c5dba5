using UnityEngine;

/// <summary>
/// Enables the renderer so it casts shadows; when transparent, it casts shadows only and stays invisible.
/// </summary>
public class ShadowCaster : MonoBehaviour
{
    public bool transparent = true;

    void Start()
    {
        // The renderer is always turned on. ShadowsOnly hides the mesh but keeps its shadow.
        GetComponent<Renderer>().enabled = true;

        if (transparent)
        {
            GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        }
        else
        {
            GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }
    }
}
