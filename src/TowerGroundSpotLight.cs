/*
 * Drives a spotlight made of a colored rays mesh and a white rays mesh. ScaleY stretches the rays,
 * fades their alpha in over the first 0.1 of scale, and turns them on above zero. Start sets white
 * vertex colors on both meshes, applies the first spotlight color and collapses the scale to 0.
 * FadeInTo and FadeOutFromCurrent are coroutines that tween ScaleY linearly, one step per frame.
 */
using UnityEngine;
using System.Collections;

public class TowerGroundSpotLight : MonoBehaviour
{
    public GameObject rays;
    public GameObject rayWhite;

    Transform _transform;

    Mesh raysMesh;
    Mesh raysWhiteMesh;
    Color32[] colors;
    Color32 curColor;

    void Awake()
    {
        // Scale, ScaleY and Rotation act on the rays object's transform, not on this component's
        // own transform.
        _transform = rays.transform;
    }

    void Start()
    {

        raysMesh = rays.GetComponent<MeshFilter>().mesh;
        raysWhiteMesh = rayWhite.GetComponent<MeshFilter>().mesh;

        colors = new Color32[raysWhiteMesh.vertexCount];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].r = 255;
            colors[i].g = 255;
            colors[i].b = 255;
            colors[i].a = 127;
        }
        raysWhiteMesh.colors32 = colors;

        // colors is left holding the rays mesh's array. SetColor and the Alpha getter rely on
        // this.
        colors = new Color32[raysMesh.vertexCount];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].r = 255;
            colors[i].g = 255;
            colors[i].b = 255;
            colors[i].a = 255;
        }
        raysMesh.colors32 = colors;

        SetColor(PublicColor.towerGroundSpotLightColor[0]);
        // A scale of 0 makes the Alpha value 0 and deactivates the rays.
        ScaleY = 0;
    }

    void OnDestroy()
    {
        rays = null;
        rayWhite = null;

        _transform = null;

        raysMesh = null;
        raysWhiteMesh = null;
        colors = null;
    }

    public Vector3 Scale
    {
        get
        {
            return _transform.localScale;
        }

        set
        {
            _transform.localScale = value;
        }
    }

    public float ScaleY
    {
        get
        {
            return _transform.localScale.y;
        }

        set
        {
            Vector3 localScale = _transform.localScale;
            localScale.y = value;
            _transform.localScale = localScale;

            // value / 0.1 is the ratio passed in, so a scale of 0.05 gives 0.5. Above 0.1 the rays
            // keep updating only until alpha reaches 1, and ratios above 1 are clamped by Alpha.
            if (value >= 0 && (value < 0.1f || Alpha < 1f))
            {
                Alpha = GameMaths.Linear(0, 1f, value / 0.1f);
            }

            if (value <= 0 && rays.activeSelf)
            {
                rays.SetActive(false);
            }
            else if (value > 0 && !rays.activeSelf)
            {
                rays.SetActive(true);
            }

        }
    }

    public float Rotation
    {
        get
        {
            return _transform.localEulerAngles.y;
        }

        set
        {
            Vector3 e = _transform.localEulerAngles;
            e.y = value;
            _transform.localEulerAngles = e;
        }
    }

    public float Alpha
    {
        get
        {
            return colors[0].a / 255f;
        }

        set
        {
            value = Mathf.Clamp01(value);

            // Re-reads each mesh's colors, so the white mesh's initial 127 alpha is replaced by
            // the same value as the rays. The rays mesh is processed last, which keeps colors
            // pointing at its array.
            colors = raysWhiteMesh.colors32;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].a = (byte)(255 * value);
            }
            raysWhiteMesh.colors32 = colors;

            colors = raysMesh.colors32;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].a = (byte)(255 * value);
            }
            raysMesh.colors32 = colors;
        }
    }

    /// <summary>
    /// Recolors only the rays mesh, and the white mesh stays white. The call is skipped when r, g
    /// and b match the last color applied.
    /// </summary>
    public void SetColor(Color32 color)
    {
        if (curColor.r == color.r && curColor.g == color.g && curColor.b == color.b)
        {
            return;
        }

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].r = color.r;
            colors[i].g = color.g;
            colors[i].b = color.b;
        }
        raysMesh.colors32 = colors;

        curColor.r = color.r;
        curColor.g = color.g;
        curColor.b = color.b;
    }

    /// <summary>
    /// A duration of 0 or less skips the loop and snaps straight to y. The final assignment ensures
    /// the exact end value.
    /// </summary>
    public IEnumerator FadeInTo(float y, float duration)
    {
        float start = ScaleY;
        float time = 0;
        while (time < duration)
        {
            ScaleY = GameMaths.Linear(start, y, time / duration);
            yield return 1;
            time += Time.deltaTime;
        }
        ScaleY = y;
    }

    /// <summary>
    /// Ends at a scale of 0, which also deactivates the rays.
    /// </summary>
    public IEnumerator FadeOutFromCurrent(float duration)
    {
        float start = ScaleY;
        float time = 0;
        while (time < duration)
        {
            ScaleY = GameMaths.Linear(start, 0, time / duration);
            yield return 1;
            time += Time.deltaTime;
        }
        ScaleY = 0;
    }

}
