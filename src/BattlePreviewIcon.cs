/*
 * Displays one monster in the battle preview with two states that BattlePreviewBox drives. One is
 * a passing highlight (OnSelect and OnNormal, tracked by _isOnSelect), and the other is a locked
 * result (OnSelected and OnUnselected, tracked by _isSelected and read through isSelected). Setup
 * picks the monster sprite right after the icon is instantiated, and Start then resets the frame,
 * mask and labels to the normal state. ShowCount and ShowEffect decorate a locked icon.
 */
using UnityEngine;

public class BattlePreviewIcon : MonoBehaviour
{
	private void Start()
	{
		if (this.lblAppear != null)
		{
			// When the lookup hands back the key itself, the English fallback is shown instead.
			this.lblAppear.text = ((LM.Text("LABEL_APPEAR", TranslationTable.MCSV) != "LABEL_APPEAR") ? LM.Text("LABEL_APPEAR", TranslationTable.MCSV) : "APPEAR");
			this.lblAppear.gameObject.SetActive(false);
		}
		this.sptIconSelectedFrame.alpha = 0f;
		this.sptMonsterIcon.gameObject.SetActive(true);
		this.sptIconFrame.gameObject.SetActive(true);
		this.goMask.SetActive(false);
		this.OnNormal();
	}

	private void Update()
	{
	}

	public void Setup(int _id)
	{
		this.SetMonsterIcon(_id);
	}

	private void SetMonsterIcon(int _id)
	{
		Monster monster = Monster.CreateWithId(_id);
		// An unknown id or an id of 0 leaves the sprite untouched.
		if (monster == null || monster.id == 0)
		{
			return;
		}
		int monsterSpriteSheetId = GameMaths.GetMonsterSpriteSheetId(monster.id);
		if (ResourcesManager.GetInstance() != null)
		{
			this.sptMonsterIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[monsterSpriteSheetId];
		}
		if (this.sptMonsterIcon != null && this.sptMonsterIcon.material.shader != null)
		{
			this.sptMonsterIcon.material.shader = Shader.Find("Hidden/Unlit/Transparent Colored (TextureClip)");
		}
		// The sprite name is the monster id, taken from the atlas chosen by its sprite sheet id;
		// that same id also sets the depth.
		this.sptMonsterIcon.spriteName = monster.id.ToString();
		this.sptMonsterIcon.setDepth(monsterSpriteSheetId);
	}

	public void OnSelect()
	{
		// The guard makes the click sound play once per highlight, and OnNormal clears it.
		if (this._isOnSelect)
		{
			return;
		}
		this._isOnSelect = true;
		this.sptIconFrame.spriteName = this.frameSpriteNameSelected;
		if (BaseSingleton<AudioManager>.GetInstance() != null)
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.LD_ClickBrick);
		}
	}

	public void OnNormal()
	{
		this._isOnSelect = false;
		this.sptIconFrame.spriteName = this.frameSpriteNameNormal;
	}

	public void OnUnselected()
	{
		this._isSelected = false;
		this.sptIconFrame.gameObject.SetActive(false);
		this.goMask.SetActive(true);
	}

	public void OnSelected()
	{
		// Locking also applies the highlight through OnSelect, so the box's isSelected check keeps
		// this icon lit as the highlight moves on.
		this._isSelected = true;
		this.goMask.SetActive(false);
		this.sptIconFrame.gameObject.SetActive(true);
		if (this.lblAppear != null)
		{
			this.lblAppear.gameObject.SetActive(true);
		}
		this.OnSelect();
	}

	public void ShowEffect()
	{
		// Only locked icons play the effect.
		if (this._isSelected)
		{
			this.goEffect.SetActive(true);
		}
	}

	public void ShowCount(int _count)
	{
		this.lblCount.gameObject.SetActive(true);
		// A count of 3 shows as x3.
		this.lblCount.text = string.Format("x{0}", _count);
	}

	public bool isSelected
	{
		get
		{
			return this._isSelected;
		}
	}

	[SerializeField]
	private UISprite sptMonsterIcon;

	[SerializeField]
	private UISprite sptIconFrame;

	[SerializeField]
	private UISprite sptIconSelectedFrame;

	[SerializeField]
	private UILabel lblCount;

	[SerializeField]
	private UILabel lblAppear;

	[SerializeField]
	private GameObject goMask;

	[SerializeField]
	private GameObject goEffect;

	private bool _isOnSelect;

	private bool _isSelected;

	private string frameSpriteNameNormal = "battle preview icon frame normal";

	private string frameSpriteNameSelected = "battle preview icon frame selected";
}
