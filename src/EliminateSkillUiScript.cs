/*
 * Plays a skill-icon popup: Init sets the icon, pops the root scale in, holds, then squashes the
 * inner sprite flat while a separate tween lifts the root 300 units. Update fades the sprite from
 * the moment the squash begins. When the chain ends, it stops the lift and asks Battle2DGui to
 * remove the object.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class EliminateSkillUiScript : MonoBehaviour
{
    public Transform tSprite;
    public UISprite image;

    private float _startTime;

    private GoTweenChain _chain;

    private GoTween _posTween;

    private void Update()
    {
        // _startTime is set at the end of Init. The 0.9 s threshold equals the 0.3 s pop-in plus
        // the 0.6 s delay. Alpha drops 0.025 per frame, so the fade length depends on frame rate.
        if (Time.timeSinceLevelLoad - _startTime >= 0.9f)
        {
            Color color = image.color;
            if (color.a > 0f)
            {
                color.a -= 0.025f;
                image.color = color;
            }
        }
    }

    public void Init(int icon, bool isLeft, Vector3 startPos,bool isBind)
    {
        Color color = image.color;
        color.a = 1f;
        image.color = color;

        if (isBind)
        {
            image.spriteName = "bindEliminateSkill";
        }
        else
        {
            image.spriteName = GameUtils.GetEliminateSkillIconSpriteName(icon);
        }

        transform.localScale = Vector3.zero;
        // Resets the inner sprite, which the final step of the chain squashes to (0, 2, 1).
        this.Scale = Vector3.one;
        transform.position = startPos;

        _chain = new GoTweenChain();
        //以下注意次序！//
        _chain
            .append(Go.to(transform, 0.3f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.BackOut)))
            .appendDelay(0.6f)
            .append(Go.to(this, 0.2f, new GoTweenConfig().vector3Prop("Scale", GameTools.V3(0f, 2f, 1f)).setEaseType(GoEase.CubicIn)))
            .setOnCompleteHandler((cb) =>
        {
            // The chain ends at about 1.1 s, while the lift would run until 2.1 s, so the lift is
            // stopped before removal.
            _posTween.destroy();

            Battle2DGui.GetInstance().DestroyEliminateSkillUi(this.gameObject);
        });
        _chain.play();

        _posTween = Go.to(transform, 2f, new GoTweenConfig()
            .localPosition(new Vector3(transform.localPosition.x, transform.localPosition.y + 300f, transform.localPosition.z))
            .setEaseType(GoEase.QuartIn)
            .setDelay(0.1f)
        );

        _startTime = Time.timeSinceLevelLoad;
    }

    //Tween Property//
    public Vector3 Scale
    {
        get { return tSprite.localScale; }
        set { tSprite.localScale = value; }
    }
}
