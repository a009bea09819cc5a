/*
 * Shows a card's attack, HP and recover values with their icons, or hides all six elements for an
 * empty slot. Init turns them back on, so it can follow InitEmpty on the same object.
 */
using UnityEngine;

public class MonsterTeamInfo : MonoBehaviour {

    public UISprite attackIcon;
    public UISprite hpIcon;
    public UISprite recoverIcon;
    public MHLabel attackLabel;
    public MHLabel hpLabel;
    public MHLabel recoverLabel;

    public void Init(Card card)
    {
        attackIcon.gameObject.SetActive(true);
        hpIcon.gameObject.SetActive(true);
        recoverIcon.gameObject.SetActive(true);
        attackLabel.gameObject.SetActive(true);
        hpLabel.gameObject.SetActive(true);
        recoverLabel.gameObject.SetActive(true);

        // Picks the attack icon from the card's attribute; any other attribute keeps whatever
        // sprite name was set before.
        switch (card.attribute)
        {
            case AttributeType.Water:
                attackIcon.spriteName = "icon_water";
                break;
            case AttributeType.Fire:
                attackIcon.spriteName = "icon_fire";
                break;
            case AttributeType.Wind:
                attackIcon.spriteName = "icon_wind";
                break;
            case AttributeType.Thunder:
                attackIcon.spriteName = "icon_storm";
                break;
            case AttributeType.Nihility:
                attackIcon.spriteName = "icon_none";
                break;
        }
        attackLabel.text = PublicString.ToCommaString(card.attack);
        hpLabel.text = PublicString.ToCommaString(card.hp);
        recoverLabel.text = PublicString.ToCommaString(card.recover);
    }

    public void InitEmpty()
    {
        attackIcon.gameObject.SetActive(false);
        hpIcon.gameObject.SetActive(false);
        recoverIcon.gameObject.SetActive(false);
        attackLabel.gameObject.SetActive(false);
        hpLabel.gameObject.SetActive(false);
        recoverLabel.gameObject.SetActive(false);
    }
}
