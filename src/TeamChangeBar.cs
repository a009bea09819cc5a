/*
 * Draws a team selection bar with one pooled icon per team in the user data and keeps track of
 * which team is selected. Init rebuilds the icons: it returns the old children to pool 4, sizes
 * the collider to fit every slot, and styles each icon either from the team's card under key 0 or
 * as an add button. Touch input sets _targetPos, and Update moves the selection marker to that
 * point. _CheckLine then maps the marker's x to a slot, raises that icon, moves the glow and sends
 * the new index through changeTeamCallback. lastLine holds the slot that is currently highlighted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TeamChangeBar : MonoBehaviour {
    public GameObject goIconPrefab;
    public GameObject goIconHolder;
    public List<UISprite> elementIcon;
    public UISprite glow;
    public UISprite selection;
    public UISprite selfSprite;
    public BoxCollider collider;
    public float width{
        get{
            return collider.size.x;
        }
    }

    public float height{
        get{
            return collider.size.y;
        }
    }

    private Vector3 _targetPos;
    public int lastLine;
    public int cellWidth = 30;
    public int padding = 15;
    public SimpleCallback changeTeamCallback;
    public bool disable;
    public void Init(SimpleCallback callback = null){
        elementIcon.Clear();
        int iconListCount = goIconHolder.transform.childCount;
        // The count is read once and child 0 is returned on each pass, so the loop depends on each
        // return taking that child out of the holder.
        for (int i = 0; i < iconListCount; i++){
            MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(goIconHolder.transform.GetChild(0).gameObject, 4, true);
        }

        var teamCount = YPData.userData.teamList.Count;
        // The width covers the cells and only the gaps between them. For 3 teams with cellWidth 30
        // and padding 15 it is 3*45-15 = 120. The width property reads the collider, so it has to
        // be set before the positions below are computed.
        collider.size = new Vector3(teamCount*(cellWidth+padding) - padding, collider.size.y, collider.size.z);
        for (int i = 0; i < teamCount; i++){
            int teamIdx = i;
            GameObject icon = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(4, goIconHolder, false);
            UISprite iSprite = icon.GetComponent<UISprite>();
            // This gives the centre of slot i: with width 120 the centres are -45, 0 and 45.
            float ex = i*(cellWidth+padding) - width/2 + cellWidth/2f;
            icon.gameObject.transform.localPosition = new Vector3(ex, 0, 0);
            // A team with an entry under key 0 takes its background from that card's monster
            // attribute and its inner icon from the racial type. An enum value not listed keeps
            // the sprite name the pooled icon already had.
            if (YPData.userData.teamList[teamIdx].ContainsKey(0)){
                switch (YPData.userData.cardDic[YPData.userData.teamList[teamIdx][0]].monster.attribute)
                {
                    case AttributeType.Water:
                        iSprite.spriteName = "base_blue";
                        break;
                    case AttributeType.Fire:
                        iSprite.spriteName = "base_red";
                        break;
                    case AttributeType.Wind:
                        iSprite.spriteName = "base_green";
                        break;
                    case AttributeType.Thunder:
                        iSprite.spriteName = "base_yellow";
                        break;
                    case AttributeType.Nihility:
                        iSprite.spriteName = "base_purple";
                        break;
                }
                iSprite.width = 47;
                iSprite.height = 47;
                GameObject charIcon = icon.transform.GetChild(0).gameObject;
                UISprite charSprite = charIcon.GetComponent<UISprite>();
                charSprite.gameObject.SetActive(true);
                switch (YPData.userData.cardDic[YPData.userData.teamList[teamIdx][0]].monster.racialType)
                {
                    case RacialType.Human:
                        charSprite.spriteName = "icon_human";
                        break;
                    case RacialType.Dragon:
                        charSprite.spriteName = "icon_dragon";
                        break;
                    case RacialType.God:
                        charSprite.spriteName = "icon_god";
                        break;
                    case RacialType.Monster:
                        charSprite.spriteName = "icon_monster";
                        break;
                    case RacialType.Machine:
                        charSprite.spriteName = "icon_robot";
                        break;
                    case RacialType.Evolve:
                        charSprite.spriteName = "icon_evolve";
                        break;
                    case RacialType.Upgrade:
                        charSprite.spriteName = "icon_upgrade";
                        break;
                    case RacialType.Special:
                        charSprite.spriteName = "icon_sp";
                        break;
                }
                charSprite.MakePixelPerfect();
                charSprite.transform.localScale = new Vector3(0.6f, 0.6f, 1.1f);
                charSprite.gameObject.SetActive(true);

            }else{
                // A team with no key 0 shows the add button. Its inner sprite name depends on
                // whether the team is empty, but the inner icon is hidden.
                iSprite.spriteName = "btn_add";
                iSprite.width = 52;
                iSprite.height = 52;
                GameObject charIcon = icon.transform.GetChild(0).gameObject;
                UISprite charSprite = charIcon.GetComponent<UISprite>();
                if (YPData.userData.teamList[teamIdx].Count == 0){
                    charSprite.spriteName = "icon_add";                    
                }else{
                    charSprite.spriteName = "base_grey";
                }
                charSprite.MakePixelPerfect();
                charSprite.gameObject.SetActive(false);

            }
            elementIcon.Add(iSprite);
        }
        // SetSelection falls back to slot 0 for an out-of-range index. currentTeamIndex is then
        // clamped to the last team, and the raise and glow are applied again for the clamped
        // index.
        SetSelection(YPData.userData.currentTeamIndex);
        if (YPData.userData.currentTeamIndex >= teamCount)
            YPData.userData.currentTeamIndex = teamCount-1;
        lastLine = YPData.userData.currentTeamIndex;
        elementIcon[lastLine].gameObject.transform.localPosition = new Vector3(elementIcon[lastLine].gameObject.transform.localPosition.x, 10, 0);
        glow.transform.localPosition = new Vector3(elementIcon[lastLine].gameObject.transform.localPosition.x, 0, 0);
        changeTeamCallback = callback;
    }

    /// <summary>
    /// Places both the marker and _targetPos on the slot centre, so Update finds no difference and
    /// the callback is not fired. All icons are lowered to y 0, and the chosen one is raised to 10.
    /// </summary>
    public void SetSelection(int idx){
        if (idx >= elementIcon.Count){
            idx = 0;
        }
        if (idx < elementIcon.Count){
            _targetPos = new Vector3(idx*(cellWidth+padding) - width/2 + cellWidth/2f, 0, 0);
            selection.transform.localPosition = _targetPos;
            for(int i = 0; i < elementIcon.Count; i++){
                elementIcon[i].gameObject.transform.localPosition = new Vector3(elementIcon[i].gameObject.transform.localPosition.x, 0, 0);   
            }
            elementIcon[idx].gameObject.transform.localPosition = new Vector3(elementIcon[idx].gameObject.transform.localPosition.x, 10, 0);
            glow.transform.localPosition = new Vector3(elementIcon[idx].gameObject.transform.localPosition.x, 0, 0);
            lastLine = idx;
        }
    }

    /// <summary>
    /// A true argument turns input off, and Update then stops moving the marker.
    /// </summary>
    public void DisableInput(bool able){
        disable = able;
    }

    /// <summary>
    /// The marker jumps to the target in one frame, and _CheckLine runs only on frames where the
    /// two differ.
    /// </summary>
    void Update(){
        if (disable)
            return;
        if (selection.transform.localPosition != _targetPos){
            selection.transform.localPosition = _targetPos;
            _CheckLine();
        }
    }
    
    public void OnPress(bool isPress){
        if (disable)
            return;
        if (isPress == true){ 
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
            var rePos = GetTargetPosition();
            // The +1 offset keeps the marker from matching the snapped target when the touch lands
            // exactly on a slot centre, so Update still runs _CheckLine.
            selection.transform.localPosition = new Vector3(rePos.x+1, rePos.y, rePos.z);
            OnDragEnd();
        }
    }
    
    /// <summary>
    /// The callback is sent only when the slot changes and only for a callback that takes an int
    /// parameter.
    /// </summary>
    private void _CheckLine()
    {
        float ex = selection.transform.localPosition.x;
        int step = _GetLine(ex);
        if (step != this.lastLine)
        {
            lastLine = step;
            glow.transform.localPosition = new Vector3(elementIcon[step].gameObject.transform.localPosition.x, 0, 0);
            for(int i = 0; i < elementIcon.Count; i++){
                var pos = elementIcon[i].gameObject.transform.localPosition;
                if (i == step){
                    elementIcon[i].gameObject.transform.localPosition = new Vector3(pos.x, 10,0);;
                }
                else{
                    elementIcon[i].gameObject.transform.localPosition = new Vector3(pos.x, 0,0);;
                }
            }
            if (changeTeamCallback != null && changeTeamCallback.paramType == SimpleCallback.ParamType.INT){
                changeTeamCallback.CallbackDataInt.SetParm(step);
				changeTeamCallback.SendCallback();
            }
        }
    }

    /// <summary>
    /// Each slot owns a 45-unit band measured from the left edge, which includes the gap after it.
    /// With width 120, x=-45 gives ceil(15/45)-1 = 0, x=-14 gives ceil(46/45)-1 = 1, and x=45 gives
    /// ceil(105/45)-1 = 2.
    /// </summary>
    private int _GetLine(float x)
    {
        int ex = (int)Mathf.Ceil((x + width/2)/(padding+cellWidth)) - 1;
        return ex;
    }

    /// <summary>
    /// While the finger is dragging, the target follows the clamped touch, so the callback fires as
    /// soon as the marker crosses into another slot's band, before release.
    /// </summary>
    public void OnDrag()
    {
        // 接收drag
        if (disable)
            return;
        _targetPos = GetTargetPosition();
    }

    public void OnDragEnd()
    {
        if (disable)
            return;
        _targetPos = GetTargetPosition();
        
        int step = _GetLine(_targetPos.x);
        float rePos = (step+1) * (cellWidth) + step * (padding) - (cellWidth/2f);
        // This snaps the target to the centre of the slot under the touch, using the same formula
        // as Init.
        rePos = step*(cellWidth+padding) - width/2 + cellWidth/2f;
        _targetPos.x = rePos;
    }

    /// <summary>
    /// Converts the current touch from screen space through the UI camera into this bar's local
    /// space. x is clamped between the first and last slot centres (±45 in the example), and y and
    /// z are zeroed. It reads UICamera.currentTouch, so it is only meaningful during an input
    /// event.
    /// </summary>
    public Vector3 GetTargetPosition()
    {
        Vector3 pos = UICamera.currentTouch.pos;
        pos = UICamera.currentCamera.ScreenToWorldPoint(pos);
        pos = base.gameObject.transform.InverseTransformPoint(pos);
        if (pos.x < -(width/2 - cellWidth/2f))
        {
            pos.x = -(width/2 - cellWidth/2f);
        }
        else if (pos.x > width/2 - cellWidth/2f)
        {
            pos.x = width/2 - cellWidth/2f;
        }
        pos.y = 0;
        pos.z = 0;
        return pos;
    }

    /// <summary>
    /// After this the icon list is empty, so lastLine indexes nothing until Init runs again.
    /// </summary>
    public void ReturnIcon(){
        int iconListCount = goIconHolder.transform.childCount;
        for (int i = 0; i < iconListCount; i++)
            MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(goIconHolder.transform.GetChild(0).gameObject, 4, true);
        elementIcon.Clear();
    }
}
