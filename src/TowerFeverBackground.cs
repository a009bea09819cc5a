/*
 * Scrolls a background texture and fades it. On Start, bg1's mesh is colored opaque black and
 * assigned as the shared mesh of both bg1 and bg2, so UV and alpha changes appear on both. While
 * isScroll is true, Update shifts the UVs each frame. Alpha also switches this object on or off at
 * its end values.
 */
using UnityEngine;

public class TowerFeverBackground : MonoBehaviour {

    public bool isScroll;
    public float scrollSpeed;

    public GameObject bg1;
    public GameObject bg2;

    Mesh mesh;
    Color32[] color;
    Vector2[] uv;

    // Use this for initialization
    void Start()
    {
        // Overrides any value set in the inspector.
        scrollSpeed = 2;
        MeshFilter m1 = bg1.GetComponent<MeshFilter>();
        MeshFilter m2 = bg2.GetComponent<MeshFilter>();
        mesh = m1.mesh;

        uv = mesh.uv;
        color = new Color32[mesh.vertexCount];
        for (int i = 0; i < color.Length; i++)
        {
            color[i].r = 0;
            color[i].g = 0;
            color[i].b = 0;
            color[i].a = 255;
        }
        mesh.colors32 = color;

        m1.sharedMesh = mesh;
        m2.sharedMesh = mesh;
    }

    // Update is called once per frame
    void Update()
    {
        // The scroll step is scrollSpeed per second, independent of frame rate.
        if (!isScroll) return;
        AddUV(scrollSpeed * Time.deltaTime);
    }

    public void AddUV(float value)
    {
        bool isReset = false;
        for (int i = 0; i < uv.Length; i++)
        {
            uv[i].y += value;
            if(uv[i].y > 2) isReset = true;
            if(uv[i].y < -2) isReset = true;
        }

        // Once any vertex passes ±2, each vertex moves by 2 toward zero. For example, 1.5 and 2.1
        // become -0.5 and 0.1, which keeps their spacing and bounds the values.
        if(isReset)
        {
            for(int i = 0; i < uv.Length; ++i)
            {
                if (uv[i].y > 0) uv[i].y -= 2;
                else uv[i].y += 2;
            }
        }

        mesh.uv = uv;
    }

    public float Alpha
    {
        get
        {
            return color[0].a / 255f;
        }

        set
        {
            value = Mathf.Clamp(value, 0, 1);


            for (int i = 0; i < color.Length; i++)
            {
                color[i].a = (byte)(255 * value);
            }
            
            mesh.colors32 = color;

            // Only the exact values 0 and 1 toggle the object. At 0 it is deactivated, which also
            // stops Update from scrolling.
            if (value == 0 && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
            else if (value == 1 && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }



        }
    }
}
