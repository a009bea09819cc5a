/*
 * Converts one JSON Live2D behaviour entry into typed expression, motion and voice enum values
 * plus a description, with a multi-line ToString for debugging.
 */
using UnityEngine;

[System.Serializable]
public class Live2DBehaviour {

    private Live2DBehaviour() {}

    public Live2DBehaviour(JSONData.Live2DBehaviour json)
    {
        this.expression = (L2DExpression)json.expression;
        this.motionBody = (L2DMotion)json.motionBody;
        this.voice = (SFXLive2D)json.voice;
        // A null or empty description becomes string.Empty, so later string use needs no null
        // check.
        this.description = string.IsNullOrEmpty(json.description) ? string.Empty : json.description;
    }

    public L2DExpression expression;
    public L2DMotion motionBody;
    public SFXLive2D voice;
    public string description;

    public override string ToString()
    {
        return "{\n\texpression: " + expression.ToString() + ",\n\tmotionBody: " + motionBody.ToString() + ",\n\tvoice:" + voice + ",\n\tdescription: " + description+ "\n}";
    }
}
