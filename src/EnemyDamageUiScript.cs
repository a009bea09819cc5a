/*
 * Shows one floating damage number over an enemy. ShowDamage sets the text, color and font size
 * from GlobalStatus's lowest and highest damage. It then starts a shrink tween and a delayed fade;
 * when the fade completes, the label frees its height slot and asks Battle2DGui to destroy it.
 * Each frame, while the enemy at _posPt is still in the wave dictionary, Update keeps the label
 * over that enemy's hit point and pulls the child back toward the ±0.45 band.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class EnemyDamageUiScript : MonoBehaviour {

    public UILabel damageText;

    /// <summary>
    /// Key into waveEnemyDic and into Battle2DGui's damage height list, set by ShowDamage.
    /// </summary>
    private int _posPt;

    public GameObject goChild;

    private void Update()
    {
        if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.ContainsKey(_posPt))
        {
            Vector3 hitPos = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[_posPt].hitPoint.position;
            Vector3 viewPos = BaseSingleton<CamPathController>.GetInstance().sceneCamera.WorldToViewportPoint(hitPos);
            // Converts the hit point to the 3D scene camera's viewport space, then to the GUI
            // orthographic camera's world space. The Vector2 cast sets z to 0.
            this.transform.position = (Vector2)(BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ViewportToWorldPoint(viewPos));

            // An x past the edge is moved halfway back toward it, e.g. 0.65 becomes (0.65 + 0.45)
            // / 2 = 0.55.
            if (goChild.transform.position.x > 0.45f)
            {
                float xPos = (goChild.transform.position.x + 0.45f) / 2;
                goChild.transform.position = GameTools.V3(xPos, goChild.transform.position.y, goChild.transform.position.z);
            }
            if (goChild.transform.position.x < -0.45f)
            {
                float xPos = (goChild.transform.position.x + (-0.45f)) / 2;
                goChild.transform.position = GameTools.V3(xPos, goChild.transform.position.y, goChild.transform.position.z);
            }
        }

    }

    public void ShowDamage(int idx,int orgAmount, int amount, AttributeType attribute,AttackType attackType, Vector3 pos, float fontScale)
    {
        int damageFont;
        int extraSize = 1;

        _posPt = idx;

        // A negative amount is shown as a gain, with a plus sign and the farmDarkness color, and
        // leaves extraSize at 1.
        if (amount < 0)
        {
            damageText.color = PublicColor.attributeColor[(int)AttributeType.farmDarkness];
            amount = -amount;
            damageText.text = "+" + amount;
        }
        else
        {
            damageText.color = GetInterColor(BaseSingleton<Battle2DGui>.GetInstance().GetAttributeColor(attribute,attackType),
                BaseSingleton<Battle2DGui>.GetInstance().GetAttributeDamageColor(attribute,attackType), amount);
            if (GlobalStatus.highestDamage != GlobalStatus.lowestDamage)
            {
                // Scales the damage within the lowest–highest range to 0–35. With bounds 100 and
                // 500, a hit of 300 gives 0.5 × 35 = 17.
                extraSize = (int)(((float)(amount - GlobalStatus.lowestDamage) / (float)(GlobalStatus.highestDamage - GlobalStatus.lowestDamage)) * 35);
            }
            else
            {
                extraSize = 35;
            }
            extraSize = Mathf.Max(0, Mathf.Min(extraSize, 35));
            damageText.text = amount.ToString();
        }

        // With fontScale 20 and extraSize 17, the size is 35 + 0 + 17 = 52. The label starts 90
        // larger, at 142, and shrinks to 52 in 0.15 s.
        damageFont = 35 + (int)((fontScale - 20f)/ 2f) + extraSize;

        this.DamageFont = damageFont + 90;
        Go.to(this, 0.15f, new GoTweenConfig().intProp("DamageFont", damageFont).setEaseType(GoEase.SineIn));

        Go.to(this, 0.3f, new GoTweenConfig().floatProp("DamageAlpha", 0f).setEaseType(GoEase.Linear).setDelay(1f))
            .setOnCompleteHandler((c) =>
            {
                _PopEnemyHeightList();

                Battle2DGui.GetInstance().DestroyEnemyDamage(this.gameObject);
            });

        this.PosY = pos.y;
        this.PosX = pos.x;
    }

    /// <summary>
    /// 使用当前的最大最小伤害数值计算当前伤害属性对应的底色
    /// </summary>
    private Color GetInterColor(Color min, Color max, int dmg)
    {
        float inter;
        // The damage fraction is passed through GameMaths.EaseInCubic over the damage range and
        // rescaled to a fraction. Equal bounds give the max color.
        if (GlobalStatus.lowestDamage != GlobalStatus.highestDamage)
        {
            inter = (GameMaths.EaseInCubic(GlobalStatus.lowestDamage, GlobalStatus.highestDamage,
                ((float)(dmg - GlobalStatus.lowestDamage) / ((float)(GlobalStatus.highestDamage - GlobalStatus.lowestDamage)))) - GlobalStatus.lowestDamage) /
                (GlobalStatus.highestDamage - GlobalStatus.lowestDamage);
        }
        else
        {
            inter = 1;
        }
        return new Color(min.r + (max.r - min.r) * inter, min.g + (max.g - min.g) * inter, min.b + (max.b - min.b) * inter, 1);
    }

    //Tween Property//
    public float PosX
    {
        get { return goChild.transform.localPosition.x; }
        set
        {
            Vector3 pos = goChild.transform.localPosition;
            pos.x = value;
            goChild.transform.localPosition = pos;
        }
    }

    public float PosY
    {
        get { return goChild.transform.localPosition.y; }
        set
        {
            Vector3 pos = goChild.transform.localPosition;
            pos.y = value;
            goChild.transform.localPosition = pos;
        }
    }
    
    private void _PopEnemyHeightList()
    {
        Battle2DGui.GetInstance().PopEnemyDamageHeightList(_posPt);
    }

    /// <summary>
    /// Go tweens reach this property and DamageAlpha by name string, so renaming either breaks
    /// ShowDamage.
    /// </summary>
    public int DamageFont
    {
        get { return damageText.fontSize; }
        set { damageText.fontSize = value; }
    }

    public Color DamageColorTop
    {
        get { return damageText.gradientTop; }
        set { damageText.gradientTop = value; }
    }

    public Color DamageColorBottom
    {
        get { return damageText.gradientBottom; }
        set { damageText.gradientBottom = value; }
    }

    public float DamageAlpha
    {
        get { return damageText.alpha; }
        set { damageText.alpha = value; }
    }
}
