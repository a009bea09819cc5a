/*
 * Shows one zone level as a stage tile on the mirror ring and passes its input on. ArthurZone
 * creates the tile and calls Set and Select. A click asks the parent ArthurZone to rotate to this
 * tile. Press and release go to the ring, so a drag that starts on a tile still turns the ring.
 */
using UnityEngine;

public class ArthurStage : MonoBehaviour
{
    #region variables

    [Header("Component")]
    public MirrorArthur arthur;                 // 魔镜控制器

    /// <summary>
    /// ringIndex is the showRing slot given by ArthurZone.SetRing. listIndex is the position in the
    /// zone's sorted floors list.
    /// </summary>
    public int ringIndex = 0;                   // 阶段指向外圈

    public int listIndex = 0;                   // 阶段指向列表

    public int level = 0;

    public UIWidget widget;

    public UISprite background;                 // 背面颜色

    public UILabel stageName;                   // 阶段标题

    public UIWidget newCirle;

    public UISprite newTag;

    public UISprite selectedLight;              // 选择高亮

    public Quaternion locate;

    [Header("Stage")]
    public ZoneLevelData data;                  // 阶段数据

    public bool isNew;                          // NEW标记
    #endregion

    private void Start(){}
    private void Update()
    {
        if(this.isNew)
        {
            // While the tile is marked new, its tag follows one shared alpha value, so all new
            // tags fade together.
            this.newTag.alpha = AnimationHelper.globalAlpha;
        }
    }

    #region methods
    public void Set(ZoneLevelData levelData)
    {
        this.data = levelData;
        // With null data only the field is cleared. The sprite, the label and the new marker keep
        // their earlier values.
        if (levelData != null)
        {
            int sceneID = levelData.sceneId;
            switch (sceneID)
            {
                case 1002:
                    background.spriteName = "BG_None";
                    break;
                case 1005:
                    background.spriteName = "BG_Fire";
                    break;
                case 1007:
                    background.spriteName = "BG_Water";
                    break;
                case 1010:
                    background.spriteName = "BG_Thunder";
                    break;
                case 1015:
                    background.spriteName = "BG_Wind";
                    break;
                default:
                    // Any sceneId not listed above falls back to BG_None, the same sprite as 1002.
                    background.spriteName = "BG_None";
                    break;
            }
            this.stageName.text = levelData.zoneLevelName;
            this.isNew = levelData.isNew;
            this.newCirle.gameObject.SetActive(this.isNew);
        }
    }

    public void Select(bool yes)
    {
        this.selectedLight.gameObject.SetActive(yes);
    }

    public void OnClick()
    {
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
        MirrorArthur arthur = base.GetComponentInParent<MirrorArthur>();
        ArthurZone zone = base.GetComponentInParent<ArthurZone>();
        // The click is ignored while the mirror's floorInfo is missing or shown, or while a stage
        // change is running.
        if(zone != null && arthur != null && arthur.floorInfo != null && !arthur.floorInfo.isShow && !arthur.isChangeStage)
        {
            zone.SelectStage(this);
        }
    }

    public void OnPress()
    {
        if(this.arthur != null && this.arthur.ring != null)
        {
            this.arthur.ring.OnPress(true);
        }
    }

    public void OnRelease()
    {
        if(this.arthur != null && this.arthur.ring != null)
        {
            this.arthur.ring.OnPress(false);
        }
    }
    #endregion
}
