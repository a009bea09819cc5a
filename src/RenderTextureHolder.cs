/*
 * Keeps one shared render texture that is created lazily on first read of Current and is resized
 * in place rather than reallocated. Its height is the screen height clamped to 1..960, and its
 * width follows from that height and GameMaths.GetRealResolutionRatio. Destory frees the texture,
 * and the next read of Current builds a new one.
 */
using UnityEngine;
 
public class RenderTextureHolder
{
    private const int MAX_HEIGHT = 960;        // 利用するスクリーンの高さ上限ピクセル
    private const int MIN_HEIGHT = 1;          // 利用するスクリーンの高さ下限ピクセル
    private const int DEPTH = 16;              // レンダーテクスチャの深度（Zバッファ用のビット数）
    private static readonly RenderTextureFormat TEXTURE_FORMAT = RenderTextureFormat.ARGB32;
 
    private static RenderTexture _instance = null;
 
    public static RenderTexture Current {
        get {
            if (_instance == null) {
                ResetTexture();
            }
            return _instance;
        }
    }
 
    public static void Destory() {
        var disposeTarget = _instance;
        // The field is cleared before disposal, so a later read of Current recreates the texture
        // instead of returning a destroyed object.
        _instance = null;
        if (disposeTarget != null) {
            disposeTarget.DiscardContents();
            disposeTarget.Release();
            UnityEngine.GameObject.Destroy(disposeTarget);
        }
        disposeTarget = null;
    }
 
    /// <summary>アスペクト比が変わった際にキャプチャテクスチャをリサイズするメソッド</summary>
    public static void Resize() {
        ResetTexture();
    }
 
    /// <summary>レンダーテクスチャの大きさを取得</summary>
    /// <param name="width">横幅</param>
    /// <param name="height">縦幅</param>
    private static void GetTextureSize(out int width, out int height) {
        height = Mathf.Clamp(Screen.height, MIN_HEIGHT, MAX_HEIGHT);
        // Example: a screen height of 1080 clamps to 960, and a ratio of 1.5 gives a width of
        // 1440.
        width = Mathf.RoundToInt((float)height * GameMaths.GetRealResolutionRatio()); // アスペクト比を維持してリサイズ
    }
 
    /// <summary>レンダーテクスチャを再生成する</summary>
    public static RenderTexture ResetTexture() {
        RenderTexture texture;
        int width,height;
        GetTextureSize(out width, out height);
        // レンダラーテクスチャはリソースケアが大変なので、サイズ違いで毎回作り直さない。使い回しする。
        if (_instance != null) {
            texture = _instance;
            // Release frees the GPU surface so the new size, depth and format can take effect when
            // the texture is next used.
            texture.Release();
            texture.width = width;
            texture.height = height;
            texture.depth = DEPTH;
            texture.format = TEXTURE_FORMAT;
        } else {
            texture = new RenderTexture(width, height, DEPTH, TEXTURE_FORMAT);
        }
        texture.anisoLevel = 1;
        texture.name = "Capture Screen Texture";
        texture.antiAliasing = 1;
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.generateMips = false;
        _instance = texture;
        return _instance;
    }
}
