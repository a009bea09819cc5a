/*
 * Builds a row of team icons and a selection point that the user drags along it, then snaps the
 * point onto an icon. Start calls InitPosition to lay out the icons, then records their local
 * positions in _positions, which every snap target is taken from. OnMouseDown arms dragging,
 * OnDrag moves the point with the pointer and snaps it to an end past a threshold, and OnMouseUp
 * picks the nearest stored position. Update applies any pending snap while isSnap is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamSelectionBar : MonoBehaviour
{
    public GameObject goIcon;
    public GameObject goSelectPt;
    public RectTransform SelectPtMovingArea;
    public RectTransform goTarget;
    public RectTransform canvas;
    public int noOfTeam;

    private Vector3 _touchPos;
    private Vector3 _targetPos;
    private float _distance;
    private float _width = 30f;
    public float margin = 15f;
    private BoxCollider2D _box2d;

    [SerializeField] private bool isDragging;
    [SerializeField] private bool isSnap;

    private List<Vector3> _positions = new List<Vector3>();


    private void Start()
    {
        InitPosition(noOfTeam);

        // This runs after InitPosition so the new icons are already children here; _positions must
        // end non-empty, or the [0] index below throws.
        for (int i = 0; i < goTarget.gameObject.transform.childCount; i++)
        {
            Vector3 pos = goTarget.gameObject.transform.GetChild(i).transform.localPosition;
            pos += new Vector3(_width / 2f, pos.y, pos.z);
            _positions.Add(pos);
        }

        goSelectPt.transform.localPosition = _positions[0];
    }

    private void Update()
    {
        if (isSnap)
        {
            // Lerp clamps t to 1, so a t of 20 puts the point on the target in one frame and the
            // flag clears on that same frame.
            goSelectPt.transform.localPosition =
                Vector3.Lerp(goSelectPt.transform.localPosition, _targetPos, 20f);
            if (Vector3.Distance(goSelectPt.transform.localPosition, _targetPos) < 0.001f)
            {
                isSnap = false;
            }
        }
    }


    public void InitPosition(int teamNo)
    {
        // Width is n icons plus n-1 gaps; with 3 teams, 3*45-15 = 120, and the icons sit at x 0,
        // 45 and 90.
        goTarget.sizeDelta = new
            Vector2(teamNo * (_width + margin) - margin, goTarget.sizeDelta.y);
        SelectPtMovingArea.sizeDelta = new
            Vector2(teamNo * (_width + margin) - margin, goTarget.sizeDelta.y);

        for (int i = 0; i < teamNo; i++)
        {
            GameObject teamIcon = GameTools.AddChildRect(goTarget.gameObject, goIcon, true);
            RectTransform iconRect = teamIcon.GetComponent<RectTransform>();
            float xPos = i * (_width + margin);
            iconRect.anchoredPosition3D =
                new Vector3(xPos, iconRect.anchoredPosition3D.y, iconRect.anchoredPosition3D.z);
        }
    }

    private Vector3 _FindClosestFrom(Vector3 start, List<Vector3> positions)
    {
        // With an empty list the zero vector is returned; the strict less-than keeps the earlier
        // entry on ties.
        Vector3 closest = Vector3.zero;
        float distance = Mathf.Infinity;
        foreach (Vector3 vec in _positions)
        {
            if (Vector3.Distance(start, vec) < distance)
            {
                distance = Vector3.Distance(start, vec);
                closest = vec;
            }
        }

        return closest;
    }

    public void OnMouseDown()
    {
        isSnap = false;
        isDragging = true;
    }

    public void OnDrag()
    {
        if (isDragging)
        {
            _touchPos = Input.mousePosition;
            goSelectPt.transform.localPosition = _touchPos;
            // Screen x is scaled to canvas units, shifted so the canvas centre is zero, then
            // offset by half the moving area.
            goSelectPt.GetComponent<RectTransform>().anchoredPosition3D =
                new Vector3(
                    _touchPos.x * canvas.sizeDelta.x / Screen.width - canvas.sizeDelta.x / 2f +
                    SelectPtMovingArea.sizeDelta.x / 2f, 0f, 0f);
            // With 3 teams this gives 120-90-15-15 = 0, so any x at or past zero snaps to the last
            // icon.
            float width = SelectPtMovingArea.sizeDelta.x - noOfTeam * margin * 2f - margin - 15f;

            if (goSelectPt.GetComponent<RectTransform>().localPosition.x >= width)
            {
                _targetPos = _positions[_positions.Count - 1];
                isSnap = true;
            }
            else if (goSelectPt.GetComponent<RectTransform>().localPosition.x <= -width)
            {
                _targetPos = _positions[0];
                isSnap = true;
            }
        }
    }

    public void OnMouseUp()
    {
        // On release, the snap goes to whichever recorded icon position is nearest the point.
        _targetPos = _FindClosestFrom(goSelectPt.transform.localPosition, _positions);
        isSnap = true;
        isDragging = false;
        Debug.Log(_touchPos);
    }
}
