/*
 * Snaps a horizontal ScrollRect's content to fixed page positions. Start records one content
 * position per screen by setting the scroll's normalized position, or uses two fixed positions in
 * card view. The drag handlers set a snap target. EndDrag steps one page when the pointer moved
 * further than the margin, DragEnd falls back to the nearest page, and OnDrag cancels snapping.
 * Update then eases the content toward the target each frame while the snap flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollingSnap : MonoBehaviour {
    public RectTransform content;
    public int screens = 1;
    public int startingScreen = 1;

    public bool isCardView;

    private int _currentScene;

    [SerializeField] private float _snapSpd = 20;
    [SerializeField] private float _margin = 60;

    private Vector3 _curPos, _endPos;
    private RectTransform _rect;
    private ScrollRect _scroll;

    private bool isSnapH;
    private List<Vector3> _positions;
    private Vector3 _target;
    private float[] _points;

    void Start() {
        // Stored zero-based, while startingScreen is one-based, because EndDrag uses it as an
        // index into the position list.
        _currentScene = startingScreen - 1;
        _scroll = GetComponent<ScrollRect>();
        _scroll.inertia = false;
        _positions = new List<Vector3>();
        if (screens > 0) {
            for (int i = 0; i < screens; i++) {
                // Records the content offset at evenly spaced normalized points. With screens = 3
                // the divisor is 2, giving 0, 0.5 and 1.
                _scroll.horizontalNormalizedPosition = i / ((float)screens - 1);
                _positions.Add(content.localPosition);
            }

            _scroll.horizontalNormalizedPosition = ((float)startingScreen - 1) / ((float)screens - 1);
        }

        if (isCardView) {
            _positions.Clear();
            Vector3 leaderSkillPos = new Vector3(320f, 0f, 0f);
            Vector3 eliminateSkillPos = new Vector3(-320f, 0f, 0f);
            _positions.Add(leaderSkillPos);
            _positions.Add(eliminateSkillPos);
        }
    }

    void Update() {
        if (isSnapH) {
            // Moves a fixed share of the remaining gap each frame, for example 20 × 0.016 s ≈ 32%,
            // so the motion slows near the target and stops once it is closer than 0.001.
            content.localPosition = Vector3.Lerp(content.localPosition, _target, _snapSpd * Time.deltaTime);
            if (Vector3.Distance(content.localPosition, _target) < 0.001f) isSnapH = false;
        }
    }

    public void DragEnd() {

        if (_scroll.horizontal) {
            isSnapH = true;
            _target = _FindClosestFrom(content.localPosition, _positions);
        }

        return;
    }
    public void OnDrag() {
        isSnapH = false;
    }
    public void StartDrag() {
        _curPos = Input.mousePosition;
    }
    public void EndDrag() {

        _endPos = Input.mousePosition;
        Vector3 diff = _endPos - _curPos;

        isSnapH = true;
        // Moving the pointer left past the margin advances one page, and moving it right goes back
        // one. At the last page, or the first page when going back, the content snaps to the
        // nearest position instead.
        if (diff.x < -_margin) {
            if (_currentScene < _positions.Count - 1) {
                _currentScene += 1;
                if (isCardView) {
                    CardView.GetInstance().leaderSkillName.text = "ES: " + CardView.GetInstance().eliminateSkillName.text;
                }
                _target = _positions[_currentScene];
                content.localPosition = Vector3.Lerp(content.localPosition, _target, _snapSpd * Time.deltaTime);
            } else DragEnd();
        } else if (diff.x > _margin) {
            if (_currentScene > 0) {
                _currentScene -= 1;
                if (isCardView) {
                    CardView.GetInstance().leaderSkillName.text = "LS: " + CardView.GetInstance().leaderSkillName;
                }
                _target = _positions[_currentScene];
                content.localPosition = Vector3.Lerp(content.localPosition, _target, _snapSpd * Time.deltaTime);
            } else DragEnd();
        }
    }

    Vector3 _FindClosestFrom(Vector3 start, List<Vector3> positions) {

        Vector3 closest = Vector3.zero;
        float distance = Mathf.Infinity;

        // Walks the stored position list and keeps the first entry with the smallest distance. An
        // empty list returns Vector3.zero.
        foreach (Vector3 position in _positions) {
            if (Vector3.Distance(start, position) < distance) {
                distance = Vector3.Distance(start, position);
                closest = position;
            }
        }
        return closest;
    }
}
