/*
 * Shows a rarity caption from two sprites chosen by the id setter and sweeps the effect transform
 * across it. The sweep starts at x -400, moves 10 units per FixedUpdate and stops at 1000, which
 * takes 140 physics steps. OnDisable resets it, so the sweep replays on the next enable.
 */
using UnityEngine;

public class PlayRarity : MonoBehaviour
{
    public UISprite font1;
    public UISprite font2;

    public Transform effect;

    private RARITY_LEVEL _id;

    public RARITY_LEVEL id
    {
        get{ return _id; }

        // Setting id restyles at once; a value without a case leaves both sprites unchanged.
        set{
            _id = value;
            switch(_id)
            {
                case RARITY_LEVEL.COMMON:
                    font1.spriteName = "common";
                    font2.spriteName = "common_blur";
                break;

                case RARITY_LEVEL.RARE:
                    font1.spriteName = "rare";
                    font2.spriteName = "rare_blur";
                break;

                case RARITY_LEVEL.HEROIC:
                    font1.spriteName = "heroic";
                    font2.spriteName = "heroic_line";
                break;

                case RARITY_LEVEL.EPIC:
                    font1.spriteName = "epic";
                    font2.spriteName = "epic_line";
                break;

                case RARITY_LEVEL.LEGENDARY:
                    font1.spriteName = "legendary";
                    font2.spriteName = "legendary_line";
                break;
            }
        }
    }

    /// <summary>
    /// Shared by Start, OnDisable and FixedUpdate; only x changes.
    /// </summary>
    Vector3 pos = new Vector3(0f, 25f, 0f);

    void Start()
    {
        pos.x = -400;
        effect.localPosition = pos;
    }

    void OnDisable()
    {
        pos.x = -400;
        effect.localPosition = pos;
    }

    void FixedUpdate()
    {

        if (pos.x >= 1000f)
            return;

        pos.x += 10;
        effect.localPosition = pos;
    }
}
