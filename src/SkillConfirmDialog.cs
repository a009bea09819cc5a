/*
 * Confirmation dialog for a teammate's active skill. ActivateDialog picks a ready skill and either
 * casts it at once, when the confirm setting is off, or shows the dialog and pauses the round.
 * Confirm casts the skill, records the caster in CastSkillCharIdx and resumes the round a second
 * later. Cancel resumes the round at once. The WaitDrag event clears both indices back to -1.
 */
using System.Collections;
using UnityEngine;
using FSTower;

public class SkillConfirmDialog : MonoBehaviour {
  public GameObject goDialog;
  public UIWidget widgetPanel;
  int _skillSelected;
  public UILabel[] skillConfirmLabel;
  public UILabel textCharName;
  public UILabel[] textSkillName;
  public UILabel[] textSkillDescription;
  public GameObject[] goFire;
  public UITable uiTable;
  public UIButton confirmButton;
  public UIButton confirmButtonFail;
  public UIWidget backgroundWidget;
  GoTween _showTween;

  /// <summary>
  /// -1 means no teammate is selected. The cast index is only set once a skill has really been
  /// used.
  /// </summary>
  int _intSelectedCharIdx = -1;
  int _intCastCharIdx = -1;
  public int CastSkillCharIdx => _intCastCharIdx;

  void Start() {
    skillConfirmLabel[0].text = LM.Text("LABEL_OK", TranslationTable.MCSV);
    skillConfirmLabel[1].text = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
    skillConfirmLabel[2].text = LM.Text("LABEL_OK", TranslationTable.MCSV);

    BattleController.WaitDragEvent += WaitDrag;
  }

  void OnDestroy() {
    BattleController.WaitDragEvent -= WaitDrag;
  }

  void WaitDrag() {
    _intSelectedCharIdx = -1;
    _intCastCharIdx = -1;
  }

  public void ActivateDialog(int charIdx) {
    TeammateData teammate;
    bool bNeedSkillDialog = false;
    // A call made while the dialog is still visible is ignored.
    if (!goDialog.activeInHierarchy) {
      teammate = TeamController.GetInstance().GetTeammate(charIdx);

      // Scanning down from the last skill means the highest-index ready skill wins. For example,
      // with CDs 3 and 5 and a charge of 4, skill 1 fails (4<5) and skill 0 is chosen.
      for (int i = teammate.NumOfActiveSkill - 1; i >= 0; i--) {
        int cd = teammate.SkillCD(i);
        if (cd != 0 && teammate.CurrentSkillCD >= cd && teammate.ActiveSkillId(i) != 0) {
          _intSelectedCharIdx = charIdx;
          _skillSelected = i;
          if (!YPData.setting.isSkillConfirm) {
            SkillConfirmButtonClick();
            break;
          }

          bNeedSkillDialog = true;
          // All descriptions are dimmed to 0.4 and their fire markers hidden, then only the chosen
          // skill is lit. This loop needs textSkillDescription to be at least as long as goFire.
          for (int j = 0; j < goFire.Length; j++) {
            textSkillDescription[j].alpha = 0.4f;
            goFire[j].SetActive(false);
          }

          if (goFire.Length > i && goFire[i] != null) {
            goFire[i].SetActive(true);
            textSkillDescription[i].alpha = 1f;
          }

          break;
        }
      }

      if (bNeedSkillDialog) {
        textCharName.text = teammate.Card.name;
        StartCoroutine(ShowDialog(teammate));
        // The fail variant of the button is shown when the skill can't be used now.
        if (TeamController.GetInstance().CanUseTeammateSkill(charIdx, _skillSelected)) {
          confirmButtonFail.gameObject.SetActive(false);
          confirmButton.gameObject.SetActive(true);
        } else {
          confirmButtonFail.gameObject.SetActive(true);
          confirmButton.gameObject.SetActive(false);
        }
        AudioManager.GetInstance().PlaySfx(SFXUI.ShowDialog);
        FSTowerController.GetInstance().RoundPause();
      }
    }
  }

  IEnumerator _ResizeDescription(TeammateData teammate) {
    for (int i = 0; i < teammate.NumOfActiveSkill; i++) {
      textSkillDescription[i].overflowMethod = UILabel.Overflow.ResizeHeight;
      textSkillDescription[i].text = teammate.Card.ActiveSkillDescription(i);
      textSkillName[i].text = teammate.Card.activeSkillList[i].name;
    }
    // Waits one frame so the labels can lay out their new text before the widths are read.
    yield return null;

    goDialog.SetActive(true);
    for (int i = 0; i < teammate.NumOfActiveSkill; i++) {
      // Wide descriptions are capped at 520 pixels, and ResizeHeight lets their height grow to
      // fit.
      if (textSkillDescription[i].width > 520) {
        textSkillDescription[i].overflowMethod = UILabel.Overflow.ResizeHeight;
        textSkillDescription[i].SetDimensions(520, textSkillDescription[i].height);
      }
    }
    yield return null;
  }

  void _SetBackGroundDimensions(TeammateData teammate) {
    // The height is a 350 base plus each skill's name and description height. For example,
    // 350+30+80+30+120 gives 610. The collider is then resized to match.
    int height = 350;
    for (int i = 0; i < teammate.NumOfActiveSkill; i++) {
      height += textSkillDescription[i].height;
      height += textSkillName[i].height;
    }

    backgroundWidget.SetDimensions(backgroundWidget.width, height);
    backgroundWidget.ResizeCollider();
  }

  IEnumerator ShowDialog(TeammateData teammate) {
    // Kept transparent until resizing finishes, so the half-laid-out content is never seen.
    PanelAlpha = 0f;

    yield return StartCoroutine(_ResizeDescription(teammate));

    _SetBackGroundDimensions(teammate);
    transform.localScale = GameTools.V3(1f, 0.01f, 1f);
    // Any earlier tween is destroyed so that two scale tweens don't fight over the transform.
    if (_showTween != null) {
      _showTween.destroy();
    }

    uiTable.Reposition();
    _showTween = Go.to(transform, 0.17f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.CubicOut));
    // Goes tweens PanelAlpha by property name, so that property must keep its name.
    Go.to(this, 0.17f, new GoTweenConfig().floatProp("PanelAlpha", 1f).setEaseType(GoEaseType.CubicOut));
  }

  public void HideDialog() {
    _showTween = Go.to(transform, 0.17f, new GoTweenConfig().scale(GameTools.V3(1f, 0f, 1f)).setEaseType(GoEaseType.CubicIn));
    // goDialog is only deactivated after the collapse tween ends, so the closing animation stays
    // visible.
    _showTween.setOnCompleteHandler(c => {
      _showTween = null;
      _Disable();
    });
    Go.to(this, 0.17f, new GoTweenConfig().floatProp("PanelAlpha", 0f).setEaseType(GoEaseType.CubicIn));
  }

  void _Disable() {
    goDialog.SetActive(false);
  }

  public void SkillConfirmButtonClick() {
    // Checked again at click time. If the skill is no longer usable, nothing happens and the
    // dialog stays open.
    if (TeamController.GetInstance().CanUseTeammateSkill(_intSelectedCharIdx, _skillSelected)) {
      confirmButtonFail.gameObject.SetActive(true);
      confirmButton.gameObject.SetActive(false);

      _intCastCharIdx = _intSelectedCharIdx;
      TeamController.GetInstance().UseTeammateSkill(_intSelectedCharIdx, _skillSelected);

      AudioManager.GetInstance().PlaySfx(SFXBattle.ActivateActiveSkill);
      // The round resumes after a 1-second delay. Cancel, by contrast, resumes it immediately.
      GameTools.DoAction(() => { FSTowerController.GetInstance().RoundResume(); }, 1.0f);

      HideDialog();
    }
  }

  public void SkillCancelButtonClick() {
    AudioManager.GetInstance().PlaySfx(SFXUI.Cancel);
    FSTowerController.GetInstance().RoundResume();
    HideDialog();
  }

  public float PanelAlpha {
    get => widgetPanel.alpha;
    set { widgetPanel.alpha = value; }
  }
}
