/*
 * Groups Live2D behaviours by rank in two parallel arrays, where rankKey[i] names the rank whose
 * behaviours sit in dataValue[i]. Lookups scan for the first matching rank, and GetRandomlyByRank
 * then picks one behaviour from that group. The whole object round-trips through ObjectSerializer.
 */
using UnityEngine;

[System.Serializable]
public class Live2DBehaviourData {
    int[] rankKey;
    Live2DRankBehaviourData[] dataValue;

    public Live2DBehaviourData(JSONData.Live2DData[] json)
    {
        rankKey = new int[json.Length];
        dataValue = new Live2DRankBehaviourData[json.Length];

        for (int i = 0; i < rankKey.Length; i++)
        {
            rankKey[i] = json[i].rank;
            dataValue[i] = new Live2DRankBehaviourData(json[i]); 
        }
    }

    public Live2DRankBehaviourData GetLive2DRankBehaviourByRank(int r)
    {
        for (int i = 0; i < rankKey.Length; i++)
        {
            if (rankKey[i] == r)
            {
                return dataValue[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null for a rank with no group instead of throwing, so callers must check the result.
    /// </summary>
    public Live2DBehaviour GetRandomlyByRank(int r)
    {
        Live2DRankBehaviourData data = GetLive2DRankBehaviourByRank(r);
        if (data == null)
        {
            return null;
        }
        return data.GetRandomly();
    }

    public static string ToSaveData(Live2DBehaviourData data)
    {
        return ObjectSerializer.SerializeObject(data);
    }

    public static Live2DBehaviourData LoadData(string data)
    {
        return ObjectSerializer.DeserializeObject<Live2DBehaviourData>(data);
    }
}
