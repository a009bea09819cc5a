using System;

/// <summary>유저가 서버에 요청하기 위한 커밋 JSON 데이터</summary>
public class CommitJSONData : JSONData {
  /// <summary>
  /// Holds the device and platform identifiers that every request type here inherits, directly or
  /// through its ancestors.
  /// </summary>
  public class BaseData {
    public String type;
    public String platform;
    public String deviceKey;
    public String uniqueKey;
  }

  /// <summary>
  /// Adds the user id needed to look up a user; CheckExistData reuses it unchanged.
  /// </summary>
  public class UserSearchData : BaseData {
    public int uid;
  }

  public class UserData : UserSearchData {
    public int uid;
    public String seesion;
    public String hash;
  }

  /// <summary>
  /// Base of most request types below, so each one carries the session, hash and login token
  /// alongside its own fields.
  /// </summary>
  [System.Serializable]
  public class LoginData : UserData {
    public int uid;
    public String type;
    public String deviceKey;
    public String uniqueKey;
    public String session;
    public String hash;
    public String loginToken;
  }
  
  public class UserSyncData : LoginData { }
  
  public class CheckExistData : UserSearchData { }

  public class SetHelperData : LoginData {
    public int cardId;
  }
  
  public class ChangeNameData : LoginData
  {
    public int name;
  }

  // 友達一覧
  public class FriendListData : LoginData
  {
  }

  // 友達申請
  public class FriendRequestData : LoginData
  {
    /// <summary>
    /// Identifies the other user this friend request targets.
    /// </summary>
    public int friendUid;
  }

  // 友達承認
  public class FriendAcceptData : LoginData
  {
    public int friendUid;
  }

  // 友達削除
  public class FriendRemoveData : LoginData
  {
    public int friendUid;
  }

  // 友情ポイントガチャ
  public class FriendPointDrawData : LoginData
  {
    /// <summary>
    /// Number of draws asked for in one request.
    /// </summary>
    public int drawCount;
  }

  // 褒章請求
  public class RewardClaimData : LoginData
  {
    public int rewardId;
  }

  // コードによる褒章請求
  public class RewardRedeemData : LoginData
  {
    /// <summary>
    /// Redeem code sent as text, unlike RewardClaimData, which sends a numeric id.
    /// </summary>
    public string code;
  }
}
