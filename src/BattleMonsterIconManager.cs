/*
 * Builds battle-specific icon textures. It copies each team member's portrait and "_full" art out
 * of that member's source sprite sheet into numbered slots of a shared icon atlas. InitIcon starts
 * InitIconCo, which clones the atlas main and alpha textures, groups team slots by sprite sheet
 * id, and copies every member's regions into the clones. It then points monsterIconMaterial at the
 * clones and sets frame sprite borders. One frame later it clears the cached monster atlases and
 * raises OnIconLoadFinish. OnDestroy puts the original textures back on the material and destroys
 * the clones, so the original textures are only read.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 组合怪物头像图片.
/// </summary>
public class BattleMonsterIconManager:MonoBehaviour
{
    private const string FRAME_BACK_WATER_NAME = "frame-back_water";
    private const string FRAME_BACK_FIRE_NAME = "frame-back_fire";
    private const string FRAME_BACK_WIND_NAME = "frame-back_wind";
    private const string FRAME_BACK_THUNDER_NAME = "frame-back_storm";
    private const string FRAME_BACK_NIHILITY_NAME = "frame-back_none";
    /// <summary>
    /// Same key for Watchdog.SetTimer and Watchdog.ReadTimer, so both calls in InitIconCo refer to
    /// one measurement.
    /// </summary>
    private const string _WATCHDOG_TIMER_NAME = "BattleMonsterIconManager.InitIconCo";

    /// <summary>
    /// 单例.
    /// </summary>
    private static BattleMonsterIconManager _instance;

    /// <summary>
    /// Raised at the end of InitIconCo, one frame after the material switches to the filled copies;
    /// it is static, so listeners need no instance.
    /// </summary>
    public static event Action OnIconLoadFinish;

    /// <summary>
    /// UIAtlas.
    /// </summary>
    public UIAtlas monsterIconAtlas;
    public UIAtlas iconUIAtlas;

    /// <summary>
    /// Its _MainTex and _AlphaTex are swapped to the copies in InitIconCo and set back to the
    /// originals in OnDestroy.
    /// </summary>
    public Material monsterIconMaterial;

    /// <summary>
    /// Source for copyMainTexture and the texture restored on destroy; pixels are read from it but
    /// never written.
    /// </summary>
    public Texture2D iconMainTexture;

    public Texture2D iconAlphaTexture;

    /// <summary>
    /// Writable clone of iconMainTexture made in InitIconCo, owned by this component and destroyed
    /// in OnDestroy.
    /// </summary>
    private Texture2D copyMainTexture;

    private Texture2D copyAlphaTexture;

    public static BattleMonsterIconManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
    }

    /// <summary>
    /// Restores the material before destroying the copies, so the material is not left pointing at
    /// destroyed textures.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
        //还原材质.
        monsterIconMaterial.SetTexture("_MainTex", iconMainTexture);
        monsterIconMaterial.SetTexture("_AlphaTex", iconAlphaTexture);

        //还原图片.
        Destroy(copyMainTexture);
        Destroy(copyAlphaTexture);
    }

    public void InitIcon()
    {
        StartCoroutine(InitIconCo());
    }

    private IEnumerator InitIconCo()
    {
        Watchdog.SetTimer(_WATCHDOG_TIMER_NAME);

        // One list per sprite sheet id, so GetMonsterSpriteSheetId must return 0 to 3. A null
        // entry marks a sheet no team member uses, and the second loop skips it.
        List<IconIDIndex>[] atlasMonsterSet = new List<IconIDIndex>[4];


        // Clones have no mipmaps and copy the source's wrap, filter and aniso settings; the pixels
        // are copied so the writes below change only the clone.
        copyMainTexture = new Texture2D(iconMainTexture.width, iconMainTexture.height, iconMainTexture.format, false);
        copyMainTexture.wrapMode = iconMainTexture.wrapMode;
        copyMainTexture.filterMode = iconMainTexture.filterMode;
        copyMainTexture.anisoLevel = iconMainTexture.anisoLevel;
        copyMainTexture.SetPixels32(iconMainTexture.GetPixels32());

        copyAlphaTexture = new Texture2D(iconAlphaTexture.width, iconAlphaTexture.height, iconAlphaTexture.format, false);
        copyAlphaTexture.wrapMode = iconAlphaTexture.wrapMode;
        copyAlphaTexture.filterMode = iconAlphaTexture.filterMode;
        copyAlphaTexture.anisoLevel = iconAlphaTexture.anisoLevel;
        copyAlphaTexture.SetPixels32(iconAlphaTexture.GetPixels32());

        // Team slots 0 to 5; empty slots are skipped.
        for (int i = 0; i < 6; i++)
        {
            if (!YPData.curTeamData.ContainsKey(i))
            {
                continue;
            }

            int monsterId = YPData.curTeamData[i].Card.monsterId;
            int atlasId = GameMaths.GetMonsterSpriteSheetId(monsterId);
            if (atlasMonsterSet[atlasId] == null) { atlasMonsterSet[atlasId] = new List<IconIDIndex>(); }

            IconIDIndex tempIndex = new IconIDIndex();
            tempIndex.monsterId = monsterId;
            // Slot numbers are shifted by one to match the target sprite names, e.g. team slot 0
            // fills sprites "1" and "1_full".
            tempIndex.index = i + 1;

            atlasMonsterSet[atlasId].Add(tempIndex);
        }

        for (int k = 0; k < atlasMonsterSet.Length; k++)
        {
            if (atlasMonsterSet[k] == null) { continue; }

            // The sheet must still be in monsterAtlasDic here; the dictionary is cleared only at
            // the end of the coroutine.
            UIAtlas atlasTemp = ResourcesManager.GetInstance().monsterAtlasDic[k];
            Texture2D atlasMainTextureTemp = GetAtlasTexture(atlasTemp);
            Texture2D atlasAlphaTextureTemp = GetAtlasTexture(atlasTemp, true);

            for (int i = 0; i < atlasMonsterSet[k].Count; i++)
            {
                IconIDIndex tempIndex = atlasMonsterSet[k][i];

                string fullName = GetIconName(tempIndex.monsterId);
                string targetName = GetIconName(tempIndex.index);

                //获取原图集当前头像大图的UV
                Rect fullUVRect = GetSpriteUVRect(atlasTemp, fullName, 2048);
                //获取目标图集当前头像的UV.
                Rect targetUVRect = GetSpriteUVRect(monsterIconAtlas, targetName, 1024);

                // Main textures are taken as 2048 square on the source and 1024 on the target.
                // E.g. a source sprite at x 256, width 128 gives UV x 0.125, width 0.0625, which
                // maps back to 256/128 at 2048 and to 128/64 at 1024.
                Rect sourceRect = GetTargetSpriteSizeFromUV(fullUVRect, 2048);
                Rect destinationRect = GetTargetSpriteSizeFromUV(targetUVRect, 1024);

                //替换.
                ReplaceTexture(atlasMainTextureTemp, copyMainTexture, sourceRect, destinationRect);

                // Alpha textures are handled at half the main size (source 1024, target 512), so
                // the same UV rect selects the matching region.
                sourceRect = GetTargetSpriteSizeFromUV(fullUVRect, 1024);
                destinationRect = GetTargetSpriteSizeFromUV(targetUVRect, 512);

                ReplaceTexture(atlasAlphaTextureTemp, copyAlphaTexture, sourceRect, destinationRect);



                // Second pass for the "_full" sprite of the same monster and slot, with the same
                // sizes as the first.
                fullName = GetIconName(tempIndex.monsterId, true);
                targetName = GetIconName(tempIndex.index, true);

                fullUVRect = GetSpriteUVRect(atlasTemp, fullName, 2048);
                targetUVRect = GetSpriteUVRect(monsterIconAtlas, targetName, 1024);

                sourceRect = GetTargetSpriteSizeFromUV(fullUVRect, 2048);
                destinationRect = GetTargetSpriteSizeFromUV(targetUVRect, 1024);

                //替换.
                ReplaceTexture(atlasMainTextureTemp, copyMainTexture, sourceRect, destinationRect);


                sourceRect = GetTargetSpriteSizeFromUV(fullUVRect, 1024);
                destinationRect = GetTargetSpriteSizeFromUV(targetUVRect, 512);

                ReplaceTexture(atlasAlphaTextureTemp, copyAlphaTexture, sourceRect, destinationRect);
            }
        }

        //修改材质球.
        monsterIconMaterial.SetTexture("_MainTex", copyMainTexture);
        monsterIconMaterial.SetTexture("_AlphaTex", copyAlphaTexture);

        // Sets the bottom border to 30 and the top border to 80 on the five frame background
        // sprites of the target atlas, each time InitIconCo runs.
        UISpriteData tempDate = monsterIconAtlas.GetSprite(FRAME_BACK_WATER_NAME);
        tempDate.borderBottom = 30;
        tempDate.borderTop = 80;

        tempDate = monsterIconAtlas.GetSprite(FRAME_BACK_FIRE_NAME);
        tempDate.borderBottom = 30;
        tempDate.borderTop = 80;

        tempDate = monsterIconAtlas.GetSprite(FRAME_BACK_WIND_NAME);
        tempDate.borderBottom = 30;
        tempDate.borderTop = 80;

        tempDate = monsterIconAtlas.GetSprite(FRAME_BACK_THUNDER_NAME);
        tempDate.borderBottom = 30;
        tempDate.borderTop = 80;

        tempDate = monsterIconAtlas.GetSprite(FRAME_BACK_NIHILITY_NAME);
        tempDate.borderBottom = 30;
        tempDate.borderTop = 80;

        Watchdog.ReadTimer(_WATCHDOG_TIMER_NAME);

        // Waits one frame, so the material swap is in place before the source atlases are released
        // and listeners are notified.
        yield return 1;
        ResourcesManager.GetInstance().ClearAllMonsterIconAtlasFromDic();

        if (OnIconLoadFinish != null)
        {
            OnIconLoadFinish();
        }
    }

    /// <summary>
    /// Looks up the sprite by name and converts its pixel rect to texture coordinates with
    /// NGUIMath.ConvertToTexCoords. It uses the square size passed by the caller, not the size of
    /// the atlas texture.
    /// </summary>
    private Rect GetSpriteUVRect(UIAtlas atlas, string name, int textureSize)
    {
        UISpriteData spriteTemp = atlas.GetSprite(name);
        Rect targetRect = new Rect(spriteTemp.x, spriteTemp.y, spriteTemp.width, spriteTemp.height);
        return NGUIMath.ConvertToTexCoords(targetRect, textureSize, textureSize);
    }

    /// <summary>
    /// Scales a UV rect into pixels of a square texture of the given size, e.g. (0.5, 0.25, 0.125,
    /// 0.125) at 1024 gives (512, 256, 128, 128).
    /// </summary>
    private Rect GetTargetSpriteSizeFromUV(Rect uv, int targetSize)
    {
        return new Rect(targetSize * uv.x, targetSize * uv.y, targetSize * uv.width, targetSize * uv.height);
    }

    /// <summary>
    /// 替换图片的部分区域.
    /// </summary>
    /// <param name="sourceTexture">Source texture.</param>
    /// <param name="destinationTexture">Destination texture.</param>
    /// <param name="sourcesRect">Sources rect.</param>
    /// <param name="destinationRect">Destination rect.</param>
    private void ReplaceTexture(Texture2D sourceTexture, Texture2D destinationTexture, Rect sourcesRect, Rect destinationRect)
    {
        // Rect values are truncated to int. SetPixels expects exactly width times height colors,
        // so the source and destination blocks must have the same pixel size.
        Color[] pixelTemps = sourceTexture.GetPixels((int)sourcesRect.x, (int)sourcesRect.y, (int)sourcesRect.width, (int)sourcesRect.height, 0);
        destinationTexture.SetPixels((int)destinationRect.x, (int)destinationRect.y, (int)destinationRect.width, (int)destinationRect.height, pixelTemps);
        // Apply runs after every block, uploading the whole destination texture each time.
        destinationTexture.Apply();
    }

    /// <summary>
    /// 获取图集的主图或透明图.
    /// </summary>
    /// <returns>The atlas texture.</returns>
    /// <param name="atlas">Atlas.</param>
    /// <param name="isAlpha">If set to <c>true</c> alpha.</param>
    private Texture2D GetAtlasTexture(UIAtlas atlas, bool isAlpha = false)
    {
        // Reads _AlphaTex or _MainTex from the atlas sprite material; the as-cast yields null if
        // that texture is not a Texture2D.
        return atlas.spriteMaterial.GetTexture(isAlpha ? "_AlphaTex" : "_MainTex") as Texture2D;
    }

    #region Public

    /// <summary>
    /// Turns a number into a sprite name, e.g. 12 gives "12", or "12_full" with isFull; used for
    /// both monster ids and slot numbers.
    /// </summary>
    public string GetIconName(int monsterId, bool isFull = false)
    {
        if (isFull)
        {
            return monsterId.ToString() + "_full";
        }
        else 
        {
            return monsterId.ToString();
        }
    }

    /// <summary>
    /// Pairs a monster id with the target slot number it is copied into (team slot + 1).
    /// </summary>
    protected class IconIDIndex
    {
        public int monsterId;

        public int index;
    }
    #endregion
}
