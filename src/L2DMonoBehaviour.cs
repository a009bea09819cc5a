/*
 * Drives one Live2D character: Awake initializes the Live2D library, Start builds the Haru
 * character from physicPath, and StartChatBot and StopChatBot toggle isRunning, which gates all
 * per-frame work. While running, each frame updates the character, plays any queued clip and
 * renders.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour control all Live2D CubismCharacters
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class L2DMonoBehaviour : MonoBehaviour
{
    public Camera cam;
    public string path;

    public string[] tPath;
    public string physicPath;

    public AudioClip audioClip;
    public AudioSource audioSource;

    private L2DCharacter _char;

    private int _selectedClip;

    void Awake()
    {
        // Initialize Live2D, if not initialize yet
        live2d.Live2D.init();

        isRunning = false;
    }

    void Start()
    {
        // Start follows Awake, so the library is initialized first; if no camera is assigned yet,
        // StartChatBot sets the view matrix later.
        _char = new Haru(this, physicPath);
        if (cam != null)
            _char.ViewMatrix = cam.worldToCameraMatrix;
    }

    public void StartChatBot(Camera c) {
        cam = c;
        if (_char != null)
            _char.ViewMatrix = cam.worldToCameraMatrix;
        isRunning = true;
    }
    
    public void StopChatBot() {
        isRunning = false;
    }
    
    public bool isRunning { get; set; }

    void Update()
    {
        if (_char == null || !isRunning)
            return;

        _char.transform = this.transform;
        _char.Update();

        // audioClip works as a one-shot queue: it is nulled once handed to the source, so each
        // clip plays once, and the source is disabled while idle.
        if (audioSource.isPlaying == false)
        {
            if (audioClip != null)
            {
                audioSource.clip = audioClip;
                audioSource.enabled = true;
                audioSource.Play();
                audioClip = null;
            }
            else
            {
                audioSource.enabled = false;
            }
        }
         
        // Render mode 1 draws here, mode 0 in OnRenderObject, so each frame draws in one of the
        // two.
        if (_char.Model.getRenderMode() == 1)
        {
            _char.Render();
        }
    }

    void OnRenderObject()
    {
        if (_char == null || !isRunning)
            return;

        if (_char.Model.getRenderMode() == 0)
        {
            _char.Render();
        }
    }

}
