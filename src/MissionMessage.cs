/*
 * Stores a mission id and name and converts them to and from one '#'-joined string, such as
 * 12#Forest.
 */
using UnityEngine;

public class MissionMessage
{
    public int missionId;
    public string missionName;

    public MissionMessage() { }

    public static MissionMessage LoadFrom(string data)
    {
        // Only the text between the first and second '#' becomes the name, and input without a '#'
        // throws when split[1] is read.
        string[] split = data.Split('#');
        MissionMessage obj = new MissionMessage();
        obj.missionId = ObjectParser.IntParse (split [0]);
        obj.missionName = split [1];
        return obj;
    }

    public static string ToSave(MissionMessage obj)
    {
        return obj.missionId + "#" + obj.missionName;
    }
}
