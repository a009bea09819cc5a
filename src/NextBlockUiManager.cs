/*
 * Shows the queue of upcoming tower blocks as a row of sprites and slides it between a collapsed
 * and an extended x position. Start registers the static instance, records the first sprite's
 * scale and the row's starting x, and lays the panel out for the current preview style.
 * UpdateNextBlockIcon copies block types from the tower's drop handler into _recordBlockList; when
 * animating it sets a target x that Update lerps toward while fading the first sprite, then snaps
 * the row, recolours the sprites and restores alpha. ExtendNextBlock and RestoreNextBlock jump
 * straight to either rest position.
 */
using System.Collections.Generic;
using UnityEngine;

public class NextBlockUiManager : MonoBehaviour
{
	public static NextBlockUiManager GetInstance()
	{
		return NextBlockUiManager._instance;
	}

	private void OnDestroy()
	{
		// Cleared so GetInstance returns null once this object is gone.
		NextBlockUiManager._instance = null;
		Debug.Log("NextBlockUiManager is NULL");
	}

	private void Start()
	{
		NextBlockUiManager._instance = this;
		this._isNextBlockExtend = false;
		// Needs at least one sprite in nextBlockList; this scale is what _ResetBlockScale
		// restores.
		this._orgScale = this.nextBlockList[0].transform.localScale;
		// A target equal to the current x keeps Update idle until an animated refresh sets a new
		// one.
		this._targetPos = this.rtNextBlock.transform.localPosition.x;
		this.UpdateNextBlockStyle(true);
	}

	private void Update()
	{
		if (this._targetPos != this.rtNextBlock.transform.localPosition.x)
		{
			// Moves deltaTime*20 of the remaining distance each frame; at 60 fps that is about a
			// third of the gap per frame, so the row eases in rather than moving at constant
			// speed.
			this.rtNextBlock.transform.localPosition = Vector3.Lerp(this.rtNextBlock.transform.localPosition, new Vector3(this._targetPos, this.rtNextBlock.transform.localPosition.y, this.rtNextBlock.transform.localPosition.z), Time.deltaTime * 20f);
			this._alpha = Mathf.Lerp(this._alpha, 0f, Time.deltaTime * 20f);
			this._UpdateBlockAlpha(this._alpha);
			// Once close enough, _ResetNextBlockPos snaps the row to the -33 or -197 rest x for
			// the current mode, and the target is set to that x so the check at the top stops
			// further animation.
			if (this._targetPos - this.rtNextBlock.transform.localPosition.x < 2f)
			{
				this._ResetNextBlockPos();
				this._ResetBlockAlpha();
				this._targetPos = this.rtNextBlock.transform.localPosition.x;
			}
		}
	}

	public void UpdateNextBlockStyle(bool isEnterBattle)
	{
		// previewStyle off: the strip is unrotated at full scale and the arrow shows. On: the
		// strip is turned -90 degrees, squeezed to 0.8 on x and moved 110 right, and the arrow is
		// hidden. The heal icon and Battle2DGui's heal amount label are moved to match either
		// layout.
		if (!YPData.setting.previewStyle)
		{
			this.nextBlockTransform.localPosition = Vector3.zero;
			this.nextBlockTransform.localEulerAngles = Vector3.zero;
			this.nextBlockTransform.localScale = Vector3.one;
			this.healTransform.localPosition = GameTools.V3(-2f, -97f, 0f);
			BaseSingleton<Battle2DGui>.GetInstance().healAmount.transform.localPosition = GameTools.V3(40f, -7f, 0f);
			this.goArrow.SetActive(true);
		}
		else
		{
			this.nextBlockTransform.localPosition = GameTools.V3(110f, 0f, 0f);
			this.nextBlockTransform.localEulerAngles = GameTools.V3(0f, 0f, -90f);
			this.nextBlockTransform.localScale = GameTools.V3(0.8f, 1f, 1f);
			this.healTransform.localPosition = GameTools.V3(110f, 5f, 0f);
			BaseSingleton<Battle2DGui>.GetInstance().healAmount.transform.localPosition = GameTools.V3(-2f, -39f, 0f);
			this.goArrow.SetActive(false);
		}
		// Refreshed without animation so the new layout shows at once.
		this.UpdateNextBlockIcon(false, isEnterBattle);
	}

	public void UpdateNextBlockIcon(bool isAnimate, bool isEnterBattle)
	{
		// Does nothing while no tower controller or drop handler exists.
		if (BaseSingleton<FSTower.FSTowerController>.GetInstance() != null && BaseSingleton<FSTower.FSTowerController>.GetInstance().blockDropHandler != null)
		{
			this.CopyList(this._recordBlockList, BaseSingleton<FSTower.FSTowerController>.GetInstance().blockDropHandler.tipBlockList, isEnterBattle);
			if (isAnimate)
			{
				// Extended mode targets x 0, collapsed targets -165; setting _alpha to 1 restarts
				// the first sprite's fade that Update runs during the move.
				if (this._isNextBlockExtend)
				{
					this._targetPos = 0f;
					if (!YPData.setting.previewStyle)
					{
						// Element 9 of the recorded list colours sprite 10, so this needs at least
						// 10 recorded types and 11 sprites.
						switch (this._recordBlockList[9])
						{
						case BlockType.Water:
							this.nextBlockList[10].spriteName = "stonePV_blue";
							break;
						case BlockType.Fire:
							this.nextBlockList[10].spriteName = "stonePV_red";
							break;
						case BlockType.Wind:
							this.nextBlockList[10].spriteName = "stonePV_green";
							break;
						case BlockType.Thunder:
							this.nextBlockList[10].spriteName = "stonePV_yellow";
							break;
						case BlockType.Heal:
							this.nextBlockList[10].spriteName = "stonePV_pink";
							break;
						case BlockType.Universal:
							this.nextBlockList[10].spriteName = "stonePV_universal";
							break;
						}
					}
				}
				else
				{
					this._targetPos = -165f;
				}
				this._alpha = 1f;
			}
			else
			{
				// Without animation the row jumps to its rest position and the first sprite's
				// scale and alpha are restored.
				this._ResetNextBlockPos();
				this._ResetBlockScale();
				this._ResetBlockAlpha();
			}
		}
	}

	private void _ResetNextBlockPos()
	{
		for (int i = 0; i < this._recordBlockList.Count; i++)
		{
			// Sprites are recoloured only with previewStyle off and only for indices that have a
			// sprite; recorded types past the sprite count are ignored, and types without a case
			// keep their current sprite.
			if (this.nextBlockList.Count > i && !YPData.setting.previewStyle)
			{
				switch (this._recordBlockList[i])
				{
				case BlockType.Water:
					this.nextBlockList[i].spriteName = "stonePV_blue";
					break;
				case BlockType.Fire:
					this.nextBlockList[i].spriteName = "stonePV_red";
					break;
				case BlockType.Wind:
					this.nextBlockList[i].spriteName = "stonePV_green";
					break;
				case BlockType.Thunder:
					this.nextBlockList[i].spriteName = "stonePV_yellow";
					break;
				case BlockType.Heal:
					this.nextBlockList[i].spriteName = "stonePV_pink";
					break;
				case BlockType.Universal:
					this.nextBlockList[i].spriteName = "stonePV_universal";
					break;
				}
			}
		}
		// Rest x is -33 when extended and -197 when collapsed, the same values ExtendNextBlock and
		// RestoreNextBlock use.
		if (this._isNextBlockExtend)
		{
			this.rtNextBlock.transform.localPosition = new Vector3(-33f, this.rtNextBlock.transform.localPosition.y, this.rtNextBlock.transform.localPosition.z);
		}
		else
		{
			this.rtNextBlock.transform.localPosition = new Vector3(-197f, this.rtNextBlock.transform.localPosition.y, this.rtNextBlock.transform.localPosition.z);
		}
	}

	private void _ResetBlockScale()
	{
		this.nextBlockList[0].transform.localScale = this._orgScale;
	}

	/// <summary>
	/// Only the first sprite's alpha is changed.
	/// </summary>
	private void _UpdateBlockAlpha(float a)
	{
		Color color = this.nextBlockList[0].color;
		color.a = a;
		this.nextBlockList[0].color = color;
	}

	private void _ResetBlockAlpha()
	{
		this._UpdateBlockAlpha(1f);
	}

	public void ExtendNextBlock()
	{
		this._isNextBlockExtend = true;
		this.rtNextBlock.transform.localPosition = new Vector3(-33f, this.rtNextBlock.transform.localPosition.y, this.rtNextBlock.transform.localPosition.z);
	}

	public void RestoreNextBlock()
	{
		this._isNextBlockExtend = false;
		this.rtNextBlock.transform.localPosition = new Vector3(-197f, this.rtNextBlock.transform.localPosition.y, this.rtNextBlock.transform.localPosition.z);
	}

	public bool IsNextBlockExtend()
	{
		return this._isNextBlockExtend;
	}

	/// <summary>
	/// Flattens the drop handler's block properties into their types in a reused buffer, then
	/// copies through the BlockType overload.
	/// </summary>
	private void CopyList(List<BlockType> a, List<TowerBlockProperty> b, bool isEnterBattle)
	{
		this.CopyList_BlockTypeList.Clear();
		for (int i = 0; i < b.Count; i++)
		{
			this.CopyList_BlockTypeList.Add(b[i].type);
		}
		this.CopyList(a, this.CopyList_BlockTypeList, isEnterBattle);
	}

	private void CopyList(List<BlockType> a, List<BlockType> b, bool isEnterBattle)
	{
		a.Clear();
		// On entering battle the first N entries are skipped, N being the drop handler's on-screen
		// block count for the current wave; with 12 queued and N = 5, entries 5 to 11 are copied.
		// N is fetched again for every loop test and index.
		if (isEnterBattle)
		{
			for (int i = 0; i < b.Count - BaseSingleton<FSTower.FSTowerController>.GetInstance().blockDropHandler.GetBlockOnScreenFromWave(BaseSingleton<BattleController>.GetInstance().CurrentWave); i++)
			{
				a.Add(b[i + BaseSingleton<FSTower.FSTowerController>.GetInstance().blockDropHandler.GetBlockOnScreenFromWave(BaseSingleton<BattleController>.GetInstance().CurrentWave)]);
			}
		}
		else
		{
			for (int j = 0; j < b.Count; j++)
			{
				a.Add(b[j]);
			}
		}
	}

	public void HideUi()
	{
		// Only the sprites are toggled; the arrow and heal transforms are left as they are.
		for (int i = 0; i < this.nextBlockList.Count; i++)
		{
			this.nextBlockList[i].gameObject.SetActive(false);
		}
	}

	public void ShowUi()
	{
		for (int i = 0; i < this.nextBlockList.Count; i++)
		{
			this.nextBlockList[i].gameObject.SetActive(true);
		}
	}

	private int _CalculateHealIconCount()
	{
		return 0;
	}

	public Transform nextBlockTransform;

	public Transform healTransform;

	/// <summary>
	/// Sprites in queue order; index 0 alone gets the scale and alpha effects.
	/// </summary>
	public List<UISprite> nextBlockList;

	public Transform rtNextBlock;

	private bool _isNextBlockExtend;

	private Vector3 _orgScale;

	private float _targetPos;

	private float _alpha;

	/// <summary>
	/// Block types last copied from the drop handler, read when recolouring sprites.
	/// </summary>
	private List<BlockType> _recordBlockList = new List<BlockType>();

	private List<BlockType> CopyList_BlockTypeList = new List<BlockType>();

	private static NextBlockUiManager _instance = null;

	public GameObject goArrow;
}
