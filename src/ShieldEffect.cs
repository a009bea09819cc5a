/*
 * Shows a popup over an enemy in battle: a coloured shield sprite with a label. StartOpenShield
 * records a pending open and defers OpenShield, which CloseShield can cancel by clearing that flag
 * before the deferred call runs. SetupPosition maps the enemy's 3D hit point into the 2D
 * enemy-screen GUI, and SetText and SetColor style the label and sprite. OpenShield then pops the
 * root in with FadeIn. ShowText instead shows white text and fades it out through ShowTextCo.
 */
using System.Collections;
using UnityEngine;

public class ShieldEffect : MonoBehaviour {

  const int BIG_FONT_SIZE = 70;
  const int SMAll_FONT_SIZE = 40;
  const int WRITE_COLOR_TEXT = 5; // 흰색의 enum

  public GameObject root;
  public UILabel label;
  public GameObject goShield;

  Transform tfRoot;
  Transform tfLabel;
  UIWidget wgRoot;
  UISprite spShield;

  bool isShowing;
  bool _isStartDragging;
  bool _isInited;
  float _resolutionOffset;
  
  IEnumerator CoTextFadeOutIn;

  Color32 _color;

  /// <summary>
  /// Both visuals start hidden, and the components are cached once here because every later call
  /// depends on them.
  /// </summary>
  void Awake() {
    label.gameObject.SetActive(false);
    goShield.SetActive(false);

    tfRoot = root.transform;
    wgRoot = root.GetComponent<UIWidget>();
    spShield = goShield.GetComponent<UISprite>();
    tfLabel = label.transform;
  }

  public void StartOpenShield(EnemyData enemy, bool isBig = false) {
    if (enemy == null)
      return;
    
    // OpenShield only runs if this flag is still set, so a CloseShield call before the deferred
    // call fires leaves the shield closed.
    _isStartDragging = true;
    GameTools.DoAction(() => {
      OpenShield(enemy.PositionIndex, enemy.SkillName, WRITE_COLOR_TEXT, isBig); // 흰색의 enum
    }, 0.1f);
  }

  public void StartOpenShield(EnemyData enemy, AttributeType type = AttributeType.Heal, bool isBig = false) {
    if (enemy == null)
      return;

    _isStartDragging = true;
    GameTools.DoAction(() => {
      OpenShield(enemy.PositionIndex, enemy.SkillName, (int)type, isBig);
    }, 0.1f);
  }

  public void StartOpenShield(EnemyData enemy, BlockType type = BlockType.Silver, bool isBig = false) {
    if (enemy == null)
      return;

    _isStartDragging = true;
    GameTools.DoAction(() => {
      OpenShield(enemy.PositionIndex, enemy.SkillName, (int)type, isBig);
    }, 0.1f);
  }

  void OpenShield(int idx, string desc, int colorCode, bool isBig) {
    // Clearing the flag first means the shield opens once per StartOpenShield, even if more than
    // one deferred call is queued.
    if (_isStartDragging == true) {
      _isStartDragging = false;
      SetupPosition(idx);
      SetText(desc, isBig);

      label.gameObject.SetActive(true);
      goShield.SetActive(true);
      SetColor(colorCode);
      Alpha = 1f;

      // Started by name so that CloseShield can stop it with StopCoroutine("FadeIn").
      StartCoroutine("FadeIn");
    }
  }

  public void UpdateText(string desc, bool isBig = false, AttributeType type = AttributeType.Heal) {
    SetText(desc, isBig);
    SetColor((int)type);
  }

  public void UpdateText(string desc, bool isBig = false, BlockType type = BlockType.Silver) {
    SetText(desc, isBig);
    SetColor((int)type);
  }

  public void CloseShield() {
    _isStartDragging = false;
    StopCoroutine("FadeIn");
    label.gameObject.SetActive(false);
    goShield.SetActive(false);
  }

  public void ShowText(int idx, string desc, bool isBig = false, bool once = false) {
    // With once set, a call made while an earlier ShowText is still fading is dropped; ShowTextCo
    // clears isShowing when the fade ends.
    if (once && isShowing)
      return;

    isShowing = true;
    SetupPosition(idx);
    SetText(desc, isBig);

    label.gameObject.SetActive(true);
    goShield.SetActive(true);
    Alpha = 1f;
    SetColor(WRITE_COLOR_TEXT); // 흰색의 enum

    StartCoroutine("ShowTextCo");
  }

  IEnumerator ShowTextCo() {
    yield return CoroutineReturnHelper.shortWait0100;
    yield return StartCoroutine(FadeOutAlpha()); // IEnumerator FadeOutAlpha
    isShowing = false;
  }

  protected void SetText(string desc, bool isBig) {
    label.text = desc;
    // The label is moved back to a fixed offset each time, because its transform may have been
    // changed since the last use.
    tfLabel.localPosition = new Vector3(-2f, 0f, 0f);

    if (isBig)
      label.fontSize = BIG_FONT_SIZE;
    else
      label.fontSize = SMAll_FONT_SIZE;

    int result;
    // Numeric text is shown in bold: "120" and "-5" parse, while "Stun" stays normal.
    if (int.TryParse(desc, out result))
      label.fontStyle = FontStyle.Bold;
    else
      label.fontStyle = FontStyle.Normal;

  }

  IEnumerator FadeIn() {
    float progress = 0;
    float duration = 0.3f;

    Scale = 0f;

    // Progress rises by frame time over 0.3 s, and each yield waits one frame. The last step can
    // pass 1 and leave the loop before it is applied, so Scale is then set to exactly 1.
    while (progress < 1) {

      Scale = GameMaths.EaseInOutCubic(0, 1, progress);
      yield return 1;
      progress += Time.deltaTime / duration;
    }

    Scale = 1f;
  }

  IEnumerator TextFadeOutIn(string str) {
    float progress = 0;
    float duration = 0.3f;
    float size = label.transform.localScale.y;

    while (progress < 1) {
      label.transform.localScale = Vector3.one * size * GameMaths.EaseInCubic(1, 0, progress);
      yield return 1;
      // The factor of 2 makes each half take 0.15 s, so the shrink and regrow together last 0.3 s.
      progress += 2 * Time.deltaTime / duration;
    }

    progress = 0f;
    label.text = str;
    while (progress < 1) {
      label.transform.localScale = Vector3.one * 1.3f * GameMaths.EaseOutCubic(0, 1, progress);
      yield return 1;
      progress += 2 * Time.deltaTime / duration;
    }

    label.transform.localScale = Vector3.one * 1.3f;
  }

  IEnumerator FadeOutAlpha() {
    float progress = 0;
    float duration = 0.2f;
    Alpha = 1f;

    while (progress < 1) {
      Alpha = GameMaths.EaseInOutCubic(1, 0, progress);
      yield return 1;
      progress += Time.deltaTime / duration;
    }

    Alpha = 0f;
  }

  protected void SetupPosition(int idx) {
    // An index with no live enemy leaves the effect wherever it was.
    if (!BattleEnemyController.GetInstance().waveEnemyDic.ContainsKey(idx))
      return;

    Vector3 position = BattleEnemyController.GetInstance().waveEnemyDic[idx].hitPoint.position;

    position = CalculatePosition(position);

    // The effect is reparented before its world position is set, so the position is applied under
    // the GUI parent.
    transform.parent = Battle2DGui.GetInstance().rtEnemyScreen;           // 부모
    transform.position = position;                                        // 포지션
  }

  protected Vector3 CalculatePosition(Vector3 position) {
    // Runs only on the first call: on screens with a ratio of at least 0.75, the effect grows by
    // 1.4 and is lifted 6.4 screen pixels, and later calls reuse that offset.
    if (!_isInited) {
      if (GameMaths.GetRealResolutionRatio() >= 0.75f) {
        transform.localScale *= 1.4f;
        _resolutionOffset = 6.4f;
      } else {
        _resolutionOffset = 0;
      }

      _isInited = true;
    }

    position = CamPathController.GetInstance().sceneCamera.WorldToScreenPoint(position) + GameTools.V3(0, _resolutionOffset, 0);
    // For an orthographic UI camera, x and y do not depend on z, so z is cleared before converting
    // back.
    position.z = 0;
    position = Battle2DGui.GetInstance().GetOrthoCamera().ScreenToWorldPoint(position);

    return position;
  }

  protected void SetColor(int type) {
    // Codes outside 0–4 fall back to white (5). For example, 7 becomes 5, so the table lookup
    // stays within 0–5.
    if(type < 0 || type > 4) {
      type = WRITE_COLOR_TEXT;
    }

    color = PublicColor.attributeDamageColor[type];
  }

  public void DestoryEffect() {
    Destroy(this.gameObject);
  }

  bool isStartDragging {
    get {
      return _isStartDragging;
    }

    set {
      _isStartDragging = value;
    }
  }

  float Scale {
    get {
      return tfRoot.localScale.x;
    }

    set {
      tfRoot.localScale = new Vector3(value, value, 1);
    }
  }

  float TextScale {
    get {
      return tfLabel.localScale.x;
    }

    set {
      tfLabel.localScale = new Vector3(value, value, 1f);
    }
  }

  float Alpha {
    get {
      return wgRoot.alpha;
    }

    set {
      wgRoot.alpha = value;
    }
  }

  Color32 color {
    get {
      return _color;
    }

    set {
      _color = value;
      Color tempColor = new Color(value.r / 255f, value.g / 255f, value.b / 255f, value.a / 255f);
      label.color = tempColor;

      // The label gets the exact colour, but any non-white sprite keeps its hue and value and has
      // its saturation forced to 1/3. Pure red (1,0,0) becomes about (1,0.67,0.67), while white
      // passes unchanged.
      if (tempColor.r != 1f || tempColor.g != 1f || tempColor.b != 1f) {
        float h, s, v;
        Color.RGBToHSV(tempColor, out h, out s, out v);
        s = 0.33333334f;
        tempColor = Color.HSVToRGB(h, s, v);
      }
      spShield.color = tempColor;
    }
  }
}
