/*
 * Converts server responses, already parsed into LitJson JsonData trees, into typed objects nested
 * inside ReturnJSONData, one class per kind of response. Most classes derive from BaseData, and
 * their ParseJSON first calls BaseData.ParseJSON on the root node to pick up the result code,
 * error details, dropdown and mission messages, phash and url, then reads its own fields, usually
 * from the "data" child. Many values arrive as strings whose fields are joined by '|', and
 * sometimes by '#', '^', '@' or '$'; these are split and read by position through ObjectParser.
 * After reading cards, enemies or friends, several parsers gather monster ids and pass them to
 * MonsterDeltaCheck, which fills deltaMonsterList with the ids the user does not own. Several also
 * compare collected monster ids with YPData.userData and write the newly collected ones into
 * YPData.userData.notCollectedMonsterIds.
 */
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;

/// <summary>
/// ReturnJSONData declares no members of its own beyond the nested response classes below.
/// </summary>
public class ReturnJSONData : JSONData
{
    /// <summary>
    /// Holds a short status reply: a result code, a message and a wait value. Unlike BaseData it
    /// reads nothing else and derives from nothing.
    /// </summary>
    public class MainTainData
    {
        /// <summary>
        /// Starts at OK, so a reply without an integer "respond" member reads as success.
        /// </summary>
        public API.ErrorCode errorCode = API.ErrorCode.OK;
        public string errorMessage;
        public int wait;

        /// <summary>
        /// Each of the three keys is copied only when present and of the expected JSON type; a key
        /// of any other type, such as "wait" sent as a string, leaves the field at its prior value.
        /// Integers are read by parsing the node's text, so "respond": 3 becomes (API.ErrorCode)3.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            if (data["respond"] != null && data["respond"].GetJsonType() == JsonType.Int)
                this.errorCode = (API.ErrorCode)int.Parse(data["respond"].ToString());
            if (data["errorMessage"] != null && data["errorMessage"].GetJsonType() == JsonType.String)
                this.errorMessage = data["errorMessage"].ToString();
            if (data["wait"] != null && data["wait"].GetJsonType() == JsonType.Int)
                this.wait = int.Parse(data["wait"].ToString());
        }
    }

    /// <summary>
    /// Shared base for most response classes: ParseJSON here reads the envelope that any response
    /// may carry, and subclasses call it before reading their own payload. MonsterDeltaCheck is the
    /// shared helper that turns a list of monster ids into deltaMonsterList.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        /// <summary>
        /// Defaults to OK and changes only when the response carries an integer "respond" or
        /// "responseCode".
        /// </summary>
        public API.ErrorCode errorCode = API.ErrorCode.OK;
        /// <summary>
        /// A struct, so it stays all zero and null until ParseJSON sees a non-OK code; check
        /// errorCode before relying on it.
        /// </summary>
        public ErrorDetail errorDetail;
        public string phash;
        public string url;
        /// <summary>
        /// The full root node of the last parsed response, kept so callers can reach members that
        /// no typed field covers.
        /// </summary>
        public JsonData json;
        /// <summary>
        /// Stays null on a fresh object when the response has no dropdownMessages or an empty list.
        /// </summary>
        public MarqueeMessageData[] dropDownMessages;
        /// <summary>
        /// Stays null on a fresh object when the response has no missionMessages or an empty list.
        /// </summary>
        public MissionMessage[] missionMessages;
        // cache the monster ids which does't own by user
        public HashSet<int> deltaMonsterList;

        #region Function

        /// <summary>
        /// Reads the common envelope from the root node. The result code comes from "respond" when
        /// that is an integer, otherwise from "responseCode"; if neither is an integer the code
        /// keeps its current value. Error details are built only for non-OK codes, while message
        /// lists, phash and url are read whatever the code, and the root node is stored in json
        /// last.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            if (data["respond"] != null && data["respond"].GetJsonType() == JsonType.Int)
                this.errorCode = (API.ErrorCode)int.Parse(data["respond"].ToString());
            else if (data["responseCode"] != null && data["responseCode"].GetJsonType() == JsonType.Int)
                this.errorCode = (API.ErrorCode)int.Parse(data["responseCode"].ToString());

            // For any non-OK code a fresh ErrorDetail replaces the old one, so details from an
            // earlier parse on the same object do not survive; an OK code leaves errorDetail
            // untouched.
            if (this.errorCode != API.ErrorCode.OK)
            {
                this.errorDetail = new ErrorDetail();

                // Structured details win over the flat "response" string: when "errorDetail"
                // exists, "response" is ignored even if it is also present.
                if (data["errorDetail"] != null)
                {
                    // Each sub-key is optional; the explicit casts expect int nodes for subcode
                    // and wait and string nodes for the rest.
                    if (data["errorDetail"]["subcode"] != null)
                        errorDetail.subcode = (int)data["errorDetail"]["subcode"];

                    if (data["errorDetail"]["errorMessage"] != null)
                        errorDetail.errorMessage = (string)data["errorDetail"]["errorMessage"];

                    if (data["errorDetail"]["displayMessage"] != null)
                        errorDetail.displayMessage = (string)data["errorDetail"]["displayMessage"];

                    if (data["errorDetail"]["wait"] != null)
                        errorDetail.wait = (int)data["errorDetail"]["wait"];

                    if (data["errorDetail"]["url"] != null)
                        errorDetail.url = (string)data["errorDetail"]["url"];

                    // The server key is "label", but the value is stored in buttonLabel.
                    if (data["errorDetail"]["label"] != null)
                        errorDetail.buttonLabel = (string)data["errorDetail"]["label"];
                }
                else if (data["response"] != null)
                    errorDetail.response = (string)data["response"];
            }

            // A missing or empty list leaves dropDownMessages as it was, null on a fresh object.
            if (data["dropdownMessages"] != null && data["dropdownMessages"].Count > 0)
            {
                // Each entry is one '|'-joined string. Only positions 0 to 3 and 7 are read, so an
                // entry needs at least eight parts.
                var dropDownMessageArray = ObjectParser.ArrayParseString(data["dropdownMessages"]);
                
                dropDownMessages = new MarqueeMessageData[dropDownMessageArray.Length];

                // The indexed ForEach writes each parsed message into the slot matching its source
                // string, keeping server order.
                dropDownMessageArray.ForEach((dropDownMessageItem, i) =>
                {
                    // Example: "12|1600|1700|2|a|b|c|Hello" gives id 12, start 1600, end 1700,
                    // language (UserLanguage)2 and message "Hello"; parts 4 to 6 are skipped.
                    var dropDownMessageItemArray = dropDownMessageItem.Split('|');
                    dropDownMessages[i] = new MarqueeMessageData();
                    dropDownMessages[i].id = ObjectParser.IntParse(dropDownMessageItemArray[0]);
                    dropDownMessages[i].startTimestamp = ObjectParser.IntParse(dropDownMessageItemArray[1]);
                    dropDownMessages[i].endTimestamp = ObjectParser.IntParse(dropDownMessageItemArray[2]);
                    dropDownMessages[i].language = (UserLanguage)ObjectParser.IntParse(dropDownMessageItemArray[3]);
                    dropDownMessages[i].message = dropDownMessageItemArray[7];
                });
            }

            // Entries are "missionId|missionName", and each entry needs both parts.
            if (data["missionMessages"] != null && data["missionMessages"].Count > 0)
            {
                var missionMessageArray = ObjectParser.ArrayParseString(data["missionMessages"]);
                missionMessages = new MissionMessage[missionMessageArray.Length];

                missionMessageArray.ForEach((missionMessageItem, i) =>
                {
                    var missionMessageItemArray = missionMessageItem.Split('|');
                    missionMessages[i] = new MissionMessage();
                    missionMessages[i].missionId = ObjectParser.IntParse(missionMessageItemArray[0]);
                    missionMessages[i].missionName = missionMessageItemArray[1];
                });
            }

            // phash and url are stored only when present, so a later parse without them leaves the
            // earlier values in place.
            if (data["phash"] != null)
                this.phash = (string)data["phash"];

            if (data["url"] != null)
                this.url = (string)data["url"];

            // Stored after every typed field has been read.
            this.json = data;
        }
        
        /// <summary>
        /// Rebuilds deltaMonsterList from the given ids: each positive id that YPData.userData does
        /// not report as owned is added, and the set drops duplicates. Example: [3, 0, 3, 7] with 7
        /// owned gives {3}. A null array leaves the previous set in place, while an empty array
        /// yields an empty set.
        /// </summary>
        public void MonsterDeltaCheck(int[] monsterIds)
        {
            if (monsterIds != null)
            {
                deltaMonsterList = new HashSet<int>();
                monsterIds.ForEach (monsterId =>
                {
                    // Ids of zero or below never enter the set, whatever the ownership check says.
                    if (YPData.userData.isOwnMonsterId(monsterId) == false && monsterId > 0)
                        deltaMonsterList.Add(monsterId);
                });
            }
        }
        #endregion Function

        #region Struct

        /// <summary>
        /// Filled by BaseData.ParseJSON from the "errorDetail" object, or, when that object is
        /// absent, only its response field from the flat "response" string.
        /// </summary>
        [Serializable]
        public struct ErrorDetail
        {
            public int subcode;
            public string errorMessage;
            public string displayMessage;
            /// <summary>
            /// Set only in the fallback case where no errorDetail object was sent.
            /// </summary>
            public string response;
            public int wait;
            /// <summary>
            /// Comes from the server key "label".
            /// </summary>
            public string buttonLabel;
            public string url;
        }

  

        #endregion Struct
    }

    /// <summary>
    /// Startup configuration read from the "data" child: download and version strings, bundle hash
    /// and locations, loading-screen image settings, per-device settings, social links and home
    /// banners.
    /// </summary>
    [Serializable]
    public class ConfigData : BaseData
    {
        public string downloadUrl;
        public string minVersion;
        public string currentVersion;
        public string versionKey;
        public string abHash;
        public string abUrl;
        /// <summary>
        /// Taken from "bundle_paths"; read independently of abUrl, so either may be present without
        /// the other.
        /// </summary>
        public string[] abUrls;
        public float dpDuration;    //讀取畫面圖片輪播時間
        public string[] dpUrls;     //讀取畫面圖片
        public string[] deviceName;    //特規機型名稱
        public int[] deviceProperity;    //特規機型效能設定
        public string defaultLang;
		/// <summary>
		/// Null when social_items is missing or empty.
		/// </summary>
		public SocialPageLink[] links;

        #region Struct

        /// <summary>
        /// ParseJSON fills only title and url, so language keeps its default in every link.
        /// </summary>
        [Serializable]
        public struct SocialPageLink
        {
            public string title;
            public string url;
            public UserLanguage language;
        }



        #endregion Struct

        /// <summary>
        /// [NonSerialized] keeps banners out of serialized copies of ConfigData. ParseJSON assigns
        /// it in both branches, to an empty array when there are no usable entries.
        /// </summary>
        [NonSerialized] public HomeBanner[] banners;
        /// <summary>
        /// ParseJSON fills only imgURL and clickURL; title keeps its default.
        /// </summary>
        public class HomeBanner
        {
            public string title;
            public string imgURL;
            public string clickURL;
        }
        /// <summary>
        /// Reads the envelope from the root, then switches data to its "data" child for every key
        /// that follows, so all config keys must sit under a "data" object.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            // Reassigning the parameter makes every later lookup, nested ones included, relative
            // to "data".
            data = data["data"];

            if (data["download_url"] != null)
                this.downloadUrl = (string)data["download_url"];

            if (data["min_ver"] != null)
                this.minVersion = (string)data["min_ver"];

            if (data["current_ver"] != null)
                this.currentVersion = (string)data["current_ver"];

            if (data["version_key"] != null)
                this.versionKey = (string)data["version_key"];

            // The hash comes from the key "file_hash".
            if (data["file_hash"] != null)
                this.abHash = (string)data["file_hash"];

            if (data["default_lang"] != null)
                this.defaultLang = (string)data["default_lang"];

            if (data["bundle_path"] != null)
                this.abUrl = (string)data["bundle_path"];

            if (data["bundle_paths"] != null)
                this.abUrls = ObjectParser.ArrayParseString(data["bundle_paths"]);

            // Both loading_config members are optional and are read separately.
            if (data ["loading_config"] != null) {
                if (data ["loading_config"] ["img_switch_time"] != null)
                    this.dpDuration = float.Parse ((string)data ["loading_config"] ["img_switch_time"], System.Globalization.CultureInfo.InvariantCulture);

                if (data ["loading_config"] ["img_switch_paths"] != null)
                    this.dpUrls = ObjectParser.ArrayParseString (data ["loading_config"] ["img_switch_paths"]);
            }

            // special_device carries two optional arrays, names as strings and settings as
            // integers.
            if (data["special_device"] != null )
            {
                if (data["special_device"]["device_name"] != null)
                {
                    this.deviceName = ObjectParser.ArrayParseString(data["special_device"]["device_name"]);
                }

                if (data["special_device"]["setting"] != null)
                {
                    this.deviceProperity = ObjectParser.ArrayParseInt(data["special_device"]["setting"]);
                }
            }

            if (data["social_items"] != null && data["social_items"].Count > 0)
            {
				// Each entry is "title|url" and needs both parts.
				this.links = new SocialPageLink[data["social_items"].Count];
                for (int i = 0; i < data["social_items"].Count; i++)
                {
                    string[] linkString = ((string)data["social_items"][i]).Split('|');
                    this.links[i] = new SocialPageLink();
                    this.links[i].title = linkString[0];
                    this.links[i].url = linkString[1];
                }
            }

            // Home banners use a looser format than social_items: non-string or empty entries are
            // skipped, anything after '#' is dropped, and only an image URL is required.
            JsonData tempBanners = data["social_home_items"];
            if(tempBanners != null && tempBanners.Count > 0)
            {
                var tempList = new List<HomeBanner>();
                for(int i = 0; i < tempBanners.Count; ++i)
                {
                    var item = tempBanners[i];
                    if(item.IsString)
                    {
                        string itemStr = (string)item;
                        if(!string.IsNullOrEmpty(itemStr))
                        {
                            string[] file = null;
                            // Text from the first '#' on is discarded; with several '#', only the
                            // part before the first survives.
                            if(itemStr.Contains("#"))
                            {
                                file = itemStr.Split('#');
                                itemStr = file[0];
                            }
                            // Example: "a.png|b#c" becomes "a.png|b", giving imgURL "a.png" and
                            // clickURL "b"; "a.png" alone gives an empty clickURL.
                            file = itemStr.Split('|');
                            string imgUrl = file.Length > 0 ? file[0] : string.Empty;
                            string clickUrl = file.Length > 1 ? file[1] : string.Empty;
                            // An entry such as "|b" has an empty image part and is dropped.
                            if(!string.IsNullOrEmpty(imgUrl))
                            {
                                tempList.Add(new HomeBanner{ imgURL = imgUrl, clickURL = clickUrl });
                            }
                        }
                    }
                }
                banners = tempList.ToArray();
            }else{
                // An empty array rather than null, so callers can loop over banners without a null
                // check.
                banners = new HomeBanner[0];
            }
        }
    }

    /// <summary>
    /// Result of using an item: the user snapshot plus either a list of reward entries or a single
    /// integer, depending on whether "data" is an array.
    /// </summary>
    public class UserUsedItem : BaseData
    {
        /// <summary>
        /// Set only when "data" is present and not an array.
        /// </summary>
        public int resultData;
		public ResultItemData[] resultItemData;
        public UserDataExtend user;

        /// <summary>
        /// The user is read from the root node, and the result from "data".
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            // UserDataExtend.ParseJSON gets the whole root and picks its own keys from there.
            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            if (data["data"] != null)
            {
                // Array form: each entry is "type|value|amount|rank", with an optional fifth part
                // for overLimitCount. Example "2|100|5|1" gives value 100, amount 5, rank 1 and
                // leaves overLimitCount at its default.
                if (data["data"].IsArray)
                {
                    this.resultItemData = new ResultItemData[data["data"].Count];
                    for (int i = 0; i < data["data"].Count; i++)
                    {
                        string[] resultItemDataStr = ((string)data["data"][i]).Split('|');
                        this.resultItemData[i] = new ResultItemData();
                        // Enum.Parse accepts either a member name or a numeric string here and
                        // throws when the text is neither; UserMergeItemData reads the same
                        // position as an integer instead.
                        this.resultItemData[i].type = (RegularRewardType)Enum.Parse(typeof(RegularRewardType), resultItemDataStr[0]);
                        this.resultItemData[i].value = ObjectParser.IntParse(resultItemDataStr[1]);
                        this.resultItemData[i].amount = ObjectParser.IntParse(resultItemDataStr[2]);
                        this.resultItemData[i].rank = ObjectParser.IntParse(resultItemDataStr[3]);
                        if (resultItemDataStr.Length > 4)
                            this.resultItemData[i].overLimitCount = ObjectParser.IntParse(resultItemDataStr[4]);
                    }

                }
                else
                {
                    // Scalar form: the whole "data" node is parsed as one integer.
                    this.resultData = ObjectParser.IntParse(data["data"]);
                }

            }

        }

    }

    /// <summary>
    /// Carries only the envelope and the user snapshot read from the root.
    /// </summary>
    public class UserItemData : BaseData
    {
        public UserDataExtend user;

        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

        }

    }

    /// <summary>
    /// Result of merging items: user snapshot, a description and the resulting reward entries.
    /// </summary>
    public class UserMergeItemData : BaseData
    {
        public ResultItemData[] resultItemData;
        public string description;
        public UserDataExtend user;

        /// <summary>
        /// Requires a "data" object with a "description" string; "result" is optional and, when
        /// missing or empty, leaves resultItemData null.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            // data now points at the "data" child and, three lines below, at its "result" child,
            // so the null check further down applies to "result" only.
            data = data["data"];
            description = (string)data["description"];

            data = data["result"];

            if (data != null && data.Count > 0)
            {
                this.resultItemData = new ResultItemData[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    // Same "type|value|amount|rank[|overLimitCount]" layout as in UserUsedItem.
                    string[] resultItemDataStr = ((string)data[i]).Split('|');
                    this.resultItemData[i] = new ResultItemData();
                    // Here the type is read as an integer and cast, rather than passed through
                    // Enum.Parse.
                    this.resultItemData[i].type = (RegularRewardType)ObjectParser.IntParse(resultItemDataStr[0]);
                    this.resultItemData[i].value = ObjectParser.IntParse(resultItemDataStr[1]);
                    this.resultItemData[i].amount = ObjectParser.IntParse(resultItemDataStr[2]);
                    this.resultItemData[i].rank = ObjectParser.IntParse(resultItemDataStr[3]);
                    if (resultItemDataStr.Length > 4)
                        this.resultItemData[i].overLimitCount = ObjectParser.IntParse(resultItemDataStr[4]);
                }

            }

        }

    }

    /// <summary>
    /// A dialogue step whose payload shape depends on "type": a list of questions for "question"
    /// and "sub-question", or one answer string for "answer"; any other type fills neither.
    /// </summary>
    public class Live2DQuestion : BaseData
    {
        #region Struct

        public struct QuestionDetails
        {
            public string refId;
            public string question;
            /// <summary>
            /// Parsed from position 2 of a question entry.
            /// </summary>
            public int isStatus;
            /// <summary>
            /// 0 or 1; the two question branches of ParseJSON derive it by different rules.
            /// </summary>
            public int isParent;
        }

        public struct AnswerDetails
        {
            public string responseText;
            public string responseImage;
            public string responseLink;
            public string shareLink;
            public int rank;
        }

        #endregion Struct

        public string type;
        public bool backBtn;
        /// <summary>
        /// Set only for "sub-question" steps that send "subSentence".
        /// </summary>
        public string subSentence;
        public QuestionDetails[] quesitonDetails;
        public AnswerDetails answerDetails;

        /// <summary>
        /// Reads "back" and "type" from the "data" child, then branches on type. Both question
        /// branches expect "result" to be an array of "refId|question|status|parent" strings, while
        /// the answer branch expects "result" to be a single "text|image|link|shareLink|rank"
        /// string.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            data = data["data"];

            // Only the value 1 sets backBtn; 0 or 2 give false.
            this.backBtn = ObjectParser.IntParse(data["back"]) == 1 ? true : false;
            this.type = (string)data["type"];

            if (data["result"] != null && type == "question")
            {
                this.quesitonDetails = new QuestionDetails[data["result"].Count];
                for (int i = 0; i < data["result"].Count; i++)
                {
                    string[] detailString = ((string)data["result"][i]).Split('|');
                    this.quesitonDetails[i] = new QuestionDetails();
                    this.quesitonDetails[i].refId = detailString[0];
                    this.quesitonDetails[i].question = detailString[1];
                    this.quesitonDetails[i].isStatus = ObjectParser.IntParse(detailString[2]);
                    // Here a parent flag of "" or "0" maps to 0 and any other text to 1, so "5"
                    // gives 1.
                    this.quesitonDetails[i].isParent = string.IsNullOrEmpty(detailString[3]) || detailString[3].Equals("0") ? 0 : 1;
                }
            }
            else if (data["result"] != null && type == "answer")
            {
                // A single string, not an array, and all five parts must be present.
                string[] detailString = ((string)data["result"]).Split('|');
                this.answerDetails = new AnswerDetails();
                this.answerDetails.responseText = detailString[0];
                this.answerDetails.responseImage = detailString[1];
                this.answerDetails.responseLink = detailString[2];
                this.answerDetails.shareLink = detailString[3];
                this.answerDetails.rank = ObjectParser.IntParse(detailString[4]);
            }else if (data["result"] != null && type == "sub-question")
            {
                this.quesitonDetails = new QuestionDetails[data["result"].Count];
                for (int i = 0; i < data["result"].Count; i++)
                {
                    string[] detailString = ((string)data["result"][i]).Split('|');
                    this.quesitonDetails[i] = new QuestionDetails();
                    this.quesitonDetails[i].refId = detailString[0];
                    this.quesitonDetails[i].question = detailString[1];
                    this.quesitonDetails[i].isStatus = ObjectParser.IntParse(detailString[2]);
                    // Unlike the "question" branch, only an empty flag maps to 0 here, so "0"
                    // gives 1.
                    this.quesitonDetails[i].isParent = string.IsNullOrEmpty(detailString[3]) ? 0 : 1;
                }

                // subSentence is read only for sub-questions and only when sent; otherwise it
                // keeps its previous value.
                if (data["subSentence"] != null)
                {
                    this.subSentence = (string)data["subSentence"];
                }
            }
        }

    }

    /// <summary>
    /// Periodic reward result: the user snapshot, an optional reward, the next reward time and a
    /// count.
    /// </summary>
    public class RegularRewardData : BaseData
    {
        public RegularReward regularReward;
        public int nextRegularRewardTime;
        public UserDataExtend user;
        public int rewardCount;

        /// <summary>
        /// Reads the user from the root, then "reward", "nextRegularRewardTime" and "count" from
        /// the "data" child; "reward" must exist, since its text is tested before use.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            data = data["data"];

            // An empty reward string leaves regularReward null; a non-empty one is handed to
            // RegularReward.ParseCustomArray.
            if (!string.IsNullOrEmpty(data["reward"].ToString()))
            {
                this.regularReward = new RegularReward();
                this.regularReward.ParseCustomArray((string)data["reward"]);
            }

            this.nextRegularRewardTime = ObjectParser.IntParse(data["nextRegularRewardTime"]);
            this.rewardCount = ObjectParser.IntParse(data["count"]);
        }

    }

    /// <summary>
    /// Bundle manifest: the response root is an object whose keys are bundle names and whose values
    /// are "hash|type|orgName" strings.
    /// </summary>
    public class AssetBundleCheckData : BaseData
    {
        #region Struct
        public struct AssetBundleHash
        {
            public string name;
            public string hash;
            public string orgName;
            /// <summary>
            /// Derived in ParseJSON from orgName and type, or set to 99999 in the cases handled
            /// there.
            /// </summary>
            public int id;
            public AssetsBundleType type;
        }
        #endregion

        public AssetBundleHash[] items;
        /// <summary>
        /// The whole root is handed to ABLoader.StoreJson before parsing, and every member of the
        /// root, in order, becomes one item whose name is the member's key.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);


            ABLoader.StoreJson(data);
            items = new AssetBundleHash[data.Count];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new AssetBundleHash ();

                items [i].name = data.GetKey(i);

                // Example: "abc|3|17" gives hash "abc", type (AssetsBundleType)3 and orgName "17".
                string[] hashString = data[i].ToString().Split('|');
                items [i].hash = hashString[0];
				items [i].type = (AssetsBundleType)ObjectParser.IntParse (hashString [1]);
                items [i].orgName = hashString[2];

                int type = (int)items [i].type;
                // CSV, Bytes and Texture bundles skip the numbering and get 99999.
                if (items[i].type == AssetsBundleType.CSV || items[i].type == AssetsBundleType.Bytes || items[i].type == AssetsBundleType.Texture)
                {
                    items[i].id = 99999;
                }
                else
                {
                    // Other types map into a band of MaxABOfSameType ids per type: orgName "17"
                    // with type 3 gives 17 + 3 × MaxABOfSameType. orgName must be a decimal
                    // integer, since int.Parse throws otherwise.
                    items [i].id = int.Parse(items[i].orgName) + type * ABLoader.MaxABOfSameType;
					// An orgName at or above MaxABOfSameType would land in the next type's band,
					// so such ids are replaced by 99999.
					if (items [i].id >= ((type+1)*ABLoader.MaxABOfSameType))
						items [i].id = 99999;
                }
                    
            }
        }
    }

    /// <summary>
    /// Login response: besides the envelope and user, it carries global settings, account flags,
    /// event and notification lists, shop messages, master tables (monsters, skills, stages,
    /// floors, items, Live2D) with their hash strings, and server keys.
    /// </summary>
    [Serializable]
    public class LoginData : BaseData
    {
        #region Struct
        /// <summary>
        /// Groups the event lists and messages parsed at login. ParseJSON replaces the struct as a
        /// whole, then sets its fields in place through the notification field.
        /// </summary>
        [Serializable]
        public struct LoginDataNotification
        {
            public LoginAdsEvent[] loginAdsEvents;
            public StageBonusEvent[] stageBonusEvents;
            public DrawEvent[] friendDrawEvents;
            public DrawEvent[] luckydrawEvents;
            public MergeGrowthEvent[] mergeGrowthEvents;
            public PushNotification[] pushNotifications;
            public MenuItemEvent[] menuItemEvents;
            public UrgentStage[] urgentStages;
            public string dailyMessage;
            public string rewardMessage;
            public string friendRequestMessage;
       
        }

        public struct AssetBundleHash
        {
            public string name;
            public string hash;
        }

        /// <summary>
        /// Server integers are cast straight to this enum, so member order sets the mapping: 0 is
        /// None, 1 StaminaHalfLess, 2 LootDouble and so on.
        /// </summary>
        public enum StageBonusType
        {
            None,
            StaminaHalfLess,
            LootDouble,
            CoinDouble,
            RareMonsterMustAppear,
            AdvancedLevelRareMustDrop,
            RareMonsterDropIncrease,
            SelectedMonsterDropIncrease,
            RareMonsterAppearIncrease,
        }

        public enum PushNotificationTargetType
        {
            None,
            AllUser,
            NonPaidUser,
            DropDown
        }

        /// <summary>
        /// Cast from position 2 of each mergeGrowthEvent entry; members count up from 0 in
        /// declaration order.
        /// </summary>
        public enum MergeGrowthEventType
        {
            None,
            AllMonsterMergeUp,
            SelectedMonsterMerge150Up,
            SelectedMonsterMerge200Up,
            AllMonsterHalfCoin,
            SelectedMonsterHalfCoin,
            AllMonsterSkillGrowthUp,
            SelectedMonsterSkillGrowthUp
        }

        /// <summary>
        /// Cast from position 2 of each friendDrawEvent entry; members count up from 0.
        /// </summary>
        public enum DrawEventType
        {
            None,
            Weekly,
            HalfDay,
            FullDay
        }

        /// <summary>
        /// value is kept as raw text; how it is read depends on type and is left to callers.
        /// </summary>
        [System.Serializable]
        public class StageBonusEvent
        {
            public long startTimestamp;
            public long endTimestamp;
            public int stageId;
            public StageBonusType type;
            public string value;
            public string title;

        }

        /// <summary>
        /// From friendDrawEvent only the timestamps, type, URLs, title and content are set;
        /// drawGroup, isDefault and drawType keep their defaults.
        /// </summary>
        [System.Serializable]
        public class DrawEvent
        {
            public int drawGroup;
            public bool isDefault;
            public long startTimestamp;
            public long endTimestamp;
            public DrawEventType type;
            public DrawGroupType drawType;
            public string adUrl;
            public string imageUrl;
            public string title;
            public string content;
        }

        /// <summary>
        /// Filled from luckydrawEvent entries into LoginData.luckydrawMachine rather than into
        /// notification.
        /// </summary>
        [System.Serializable]
        public class LuckyDrawMachine
        {
            public int id;
            public DrawGroupType drawGroup;
            public bool defaultMachine;
            public LuckyDrawType type;
            public int typeValue;
            public int typeCount;
            public long startTimestamp;
            public long endTimestamp;
            public string title;
            public string message;
            public string imgUrl;
        }

        /// <summary>
        /// value holds only the leading number of its source part.
        /// </summary>
        [System.Serializable]
        public class MergeGrowthEvent
        {
            public long startTimestamp;
            public long endTimestamp;
            public MergeGrowthEventType type;
            public int value;
            public string title;
        }

        /// <summary>
        /// ParseJSON sets only startTimestamp, id and content; the other fields keep their
        /// defaults.
        /// </summary>
        [System.Serializable]
        public class PushNotification
        {
            public long startTimestamp;
            public long endTimestamp;
            public int id;
            public PushNotificationTargetType type;
            public string url;
            public string view;
            public string content;
        }

        [System.Serializable]
        public class MenuItemEvent
        {
            public long startTimestamp;
            public long endTimestamp;
            public int id;
            public PushNotificationTargetType type;
            public string content;
        }

        [System.Serializable]
        public class UrgentStage
        {
            public long startTimestamp;
            public long endTimestamp;
            public int stageId;
        }

        /// <summary>
        /// Filled from floorStory entries; bgm is not among the parts read.
        /// </summary>
        [System.Serializable]
        public class FloorStory
        {
            public int floorId;
            public int storyId;
            public int showOrder;
            public int showPosition;
            public float showTime;
            public int bgm; 
        }

        /// <summary>
        /// One displayable shop line. Event lines carry times, link, banner and flags, while normal
        /// lines set only message and type.
        /// </summary>
        [Serializable]
        public class ShopMessage
        {
            public enum MessageType
            {
                NormalType = 0,
                EventType = 1,
            }

            public string message;
            public MessageType type;
            public int startTime;
            public int endTime;
            public string hyperLink;
            public string bannerUrl;
            public bool isShopEvent;
            public bool isLuckyDrawEvent;
        }

        /// <summary>
        /// Cast from position 3 of each loginAdsEvent entry. The first members run from 0 to 10;
        /// Info restarts the numbering at 1000, so Friend is 1001, SystemTime 1002 and Urgent 1003.
        /// </summary>
        public enum LoginAdsType
        {
            None,
            Stage,
            Luckydraw,
            Bonus,
            Reward,
            Update,
            Warning,
            Other,
            Social,
            Network,
            MainMenu,


            Info = 1000,
            Friend,
            SystemTime,
            Urgent
        }

        /// <summary>
        /// order holds the entry's index in the server list, so sorting by it restores server
        /// order.
        /// </summary>
        [Serializable]
        public struct LoginAdsEvent
        {
            public int order;
            public long startTimestamp;
            public long endTimestamp;
            public int id;
            public LoginAdsType type;
            public string adUrl;
            public string imageUrl;
            public int viewId;
            public int stageId;
            public string title;
            public string content;
            public string shareUrl;
        }

        #endregion Struct
        public string deciveKey;
        public string uniqueKey;
        public UserDataExtend user;
        public GlobalSetting setting;
        public bool isNewUser;
        public string fbName;
        public string fbEmail;
        public bool dailyFirstLogin;
        /// <summary>
        /// False unless the server sends true or the string "1".
        /// </summary>
        public bool userReport;
        public LuckyDrawMachine[] luckydrawMachine;
        public FloorStory[] floorStory;
        /// <summary>
        /// Null unless "floorVideo" is sent.
        /// </summary>
        public FloorVideo[] floorVideoes;

        public MissionRewardItemData[] missionData;
        public LoginDataNotification notification;
        public long nextRegularRewardTime;
        public int nextRegularRewardCount;

        public string [] eventShopMessages;
        public string[] normalShopMessages;

        public bool isShopEvent;
        /// <summary>
        /// Null when no event shop entries arrive.
        /// </summary>
        public ShopMessage[] eventShopMessageArr;
        public ShopMessage[] normalShopMessageArr;

        public AssetBundleHash[] items;

        public MonsterData[] monsters;
        public MonsterSkillData[] monsterSkills;
        public StageData[] stages;
        public FloorData[] floors;
        public EnemySkillData[] enemySkills;
        public ActiveSkillData[] activeSkills;
        public EliminateSkillData[] eliminateSkills;
        public LeaderSkillData[] leaderSkills;
        public FeverSkillData[] feverSkills;
        public ItemData[] itemData;
        public Live2DData[] live2dData;
        /// <summary>
        /// Hash strings for each master table, copied as sent; ParseJSON does not compare them with
        /// anything.
        /// </summary>
        public string hashMonster;
        public string hashActiveSkills;
        public string hashEliminateSkills;
        public string hashLeaderSkills;
        public string hashEnemySkills;
        public string hashFeverSkills;
        public string hashStageFloor;
        public string hashItem;
        public string hashLive2d;
        public string serverUniqueKey;
        public string newServerUniqueKey;
        
        /// <summary>
        /// Parses in a fixed sequence, logging a marker through Watchdog before each section, so
        /// the log shows how far parsing got. Sections read through ObjectParser.ArrayParseString
        /// take their key without a presence check, while the master-table sections check for null
        /// first. The method ends by running MonsterDeltaCheck on the distinct monster ids of the
        /// user's cards.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            // User and settings are read first, from the root and its "settings" child; the card
            // list read here feeds the delta check at the end.
            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            this.setting = new GlobalSetting();
            this.setting.ParseJSON(data["settings"]);


            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() -------</color>");
            // isNewUser and dailyFirstLogin must be JSON booleans; these casts are not guarded.
            this.isNewUser = (bool)data["data"]["isNewUser"];
            this.dailyFirstLogin = (bool)data["data"]["dailyFirstLogin"];
            if (data["data"]["fbEmail"] != null)
            {
                this.fbEmail = (string)data["data"]["fbEmail"];
            }
            if (data["data"]["fbName"] != null)
            {
                this.fbName = (string)data["data"]["fbName"];
            }
            // userReport may arrive as a boolean or as a numeric string, where "1" means true and
            // any other number false; when absent it is false.
            if (data["data"]["userReport"] != null)
            {
                if (data["data"]["userReport"].IsBoolean)
                {
                    this.userReport = (bool)data["data"]["userReport"];
                }
                else
                {
                    this.userReport = int.Parse((string)data["data"]["userReport"]) == 1;
                }
            }
            else
            {
                this.userReport = false;
            }


            // Each floorMission entry is a string handed to
            // MissionRewardItemData.ParseCustomArray.
            if (data["data"]["floorMission"] != null)
            {
                this.missionData = new MissionRewardItemData[data["data"]["floorMission"].Count];
                for (int i = 0; i < data["data"]["floorMission"].Count; i++)
                {
                    this.missionData[i] = new MissionRewardItemData();
                    this.missionData[i].ParseCustomArray((string)data["data"]["floorMission"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - notification -------</color>");
            // A fresh struct clears any lists left from an earlier parse.
            this.notification = new LoginDataNotification();

            // Entries are '|'-joined strings with eleven parts: start, end, id, type, adUrl,
            // imageUrl, viewId, stageId, title, content, shareUrl.
            var loginAdsEventArray = ObjectParser.ArrayParseString(data["data"]["loginAdsEvent"]);
            notification.loginAdsEvents = new LoginAdsEvent[loginAdsEventArray.Length];
            loginAdsEventArray.ForEach((loginAdsEventStr, i) =>
            {
                var loginAdsEvent = loginAdsEventStr.Split('|');
                notification.loginAdsEvents[i] = new LoginAdsEvent();
                notification.loginAdsEvents[i].order = i;
                // Timestamps here go through IntParse and are widened to long.
                notification.loginAdsEvents[i].startTimestamp = ObjectParser.IntParse(loginAdsEvent[0]);
                notification.loginAdsEvents[i].endTimestamp = ObjectParser.IntParse(loginAdsEvent[1]);
                notification.loginAdsEvents[i].id = ObjectParser.IntParse(loginAdsEvent[2]);
                notification.loginAdsEvents[i].type = (LoginAdsType)ObjectParser.IntParse(loginAdsEvent[3]);
                notification.loginAdsEvents[i].adUrl = loginAdsEvent[4];
                notification.loginAdsEvents[i].imageUrl = loginAdsEvent[5];
                notification.loginAdsEvents[i].viewId = ObjectParser.IntParse(loginAdsEvent[6]);
                notification.loginAdsEvents[i].stageId = ObjectParser.IntParse(loginAdsEvent[7]);
                notification.loginAdsEvents[i].title = loginAdsEvent[8];
                notification.loginAdsEvents[i].content = loginAdsEvent[9];
                notification.loginAdsEvents[i].shareUrl = loginAdsEvent[10];
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - stageBonusEvent -------</color>");
            // Six parts: start, end, stageId, type, value, title.
            var stageBonusEventArray = ObjectParser.ArrayParseString(data["data"]["stageBonusEvent"]);
            this.notification.stageBonusEvents = new StageBonusEvent[stageBonusEventArray.Length];
            stageBonusEventArray.ForEach((stageBonusEventStr, i) =>
            {
                var stageBonusEvent = stageBonusEventStr.Split('|');
                this.notification.stageBonusEvents[i] = new StageBonusEvent();
                this.notification.stageBonusEvents[i].startTimestamp = ObjectParser.IntParse(stageBonusEvent[0]);
                this.notification.stageBonusEvents[i].endTimestamp = ObjectParser.IntParse(stageBonusEvent[1]);
                this.notification.stageBonusEvents[i].stageId = ObjectParser.IntParse(stageBonusEvent[2]);
                this.notification.stageBonusEvents[i].type = (StageBonusType)ObjectParser.IntParse(stageBonusEvent[3]);
                this.notification.stageBonusEvents[i].value = stageBonusEvent[4];
                this.notification.stageBonusEvents[i].title = stageBonusEvent[5];
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - friendDrawEvent -------</color>");
            // Seven parts: start, end, type, adUrl, imageUrl, title, content.
            var friendDrawEventArray = ObjectParser.ArrayParseString(data["data"]["friendDrawEvent"]);
            this.notification.friendDrawEvents = new DrawEvent[friendDrawEventArray.Length];
            friendDrawEventArray.ForEach((friendDrawEventStr, i) =>
            {
                var friendDrawEvent = friendDrawEventStr.Split('|');
                this.notification.friendDrawEvents[i] = new DrawEvent();
                this.notification.friendDrawEvents[i].startTimestamp = ObjectParser.IntParse(friendDrawEvent[0]);
                this.notification.friendDrawEvents[i].endTimestamp = ObjectParser.IntParse(friendDrawEvent[1]);
                this.notification.friendDrawEvents[i].type = (DrawEventType)ObjectParser.IntParse(friendDrawEvent[2]);
                this.notification.friendDrawEvents[i].adUrl = friendDrawEvent[3];
                this.notification.friendDrawEvents[i].imageUrl = friendDrawEvent[4];
                this.notification.friendDrawEvents[i].title = friendDrawEvent[5];
                this.notification.friendDrawEvents[i].content = friendDrawEvent[6];
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - luckydrawEvent -------</color>");
            // Eleven parts: id, drawGroup, default flag, type, typeValue, typeCount, start, end,
            // title, message, imgUrl; the default flag is true only for 1.
            var luckydrawEventArray = ObjectParser.ArrayParseString(data["data"]["luckydrawEvent"]);
            luckydrawMachine = new LuckyDrawMachine[luckydrawEventArray.Length];
            luckydrawEventArray.ForEach((MachineDataStr, i) =>
            {
                var MachineData = MachineDataStr.Split('|');
                luckydrawMachine[i] = new LuckyDrawMachine();
                luckydrawMachine[i].id = ObjectParser.IntParse(MachineData[0]);
                luckydrawMachine[i].drawGroup = (DrawGroupType)ObjectParser.IntParse(MachineData[1]);
                luckydrawMachine[i].defaultMachine = ObjectParser.IntParse(MachineData[2]) == 1 ? true : false;
                luckydrawMachine[i].type = (LuckyDrawType)ObjectParser.IntParse(MachineData[3]);
                luckydrawMachine[i].typeValue = ObjectParser.IntParse(MachineData[4]);
                luckydrawMachine[i].typeCount = ObjectParser.IntParse(MachineData[5]);
                luckydrawMachine[i].startTimestamp = ObjectParser.IntParse(MachineData[6]);
                luckydrawMachine[i].endTimestamp = ObjectParser.IntParse(MachineData[7]);
                luckydrawMachine[i].title = MachineData[8];
                luckydrawMachine[i].message = MachineData[9];
                luckydrawMachine[i].imgUrl = MachineData[10];

            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - mergeGrowthEvent -------</color>");
            // Five parts: start, end, type, value, title.
            var mergeGrowthEventArray = ObjectParser.ArrayParseString(data["data"]["mergeGrowthEvent"]);
            this.notification.mergeGrowthEvents = new MergeGrowthEvent[mergeGrowthEventArray.Length];
            mergeGrowthEventArray.ForEach((mergeGrowthEventStr, i) =>
            {
                var mergeGrowthEvent = mergeGrowthEventStr.Split('|');
                this.notification.mergeGrowthEvents[i] = new MergeGrowthEvent();
                this.notification.mergeGrowthEvents[i].startTimestamp = ObjectParser.IntParse(mergeGrowthEvent[0]);
                this.notification.mergeGrowthEvents[i].endTimestamp = ObjectParser.IntParse(mergeGrowthEvent[1]);
                this.notification.mergeGrowthEvents[i].type = (MergeGrowthEventType)ObjectParser.IntParse(mergeGrowthEvent[2]);

                // The value part may carry more after '@'; only the leading number is kept, so
                // "150@3" gives 150.
                var mergeGrowthEventValue = mergeGrowthEvent[3].Split('@');
                this.notification.mergeGrowthEvents[i].value = ObjectParser.IntParse(mergeGrowthEventValue[0]);

                this.notification.mergeGrowthEvents[i].title = mergeGrowthEvent[4];
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - pushNotifications -------</color>");
            // Three parts only: startTimestamp, id, content. Unlike the other timestamps in this
            // method, the start time goes through LongParse.
            var pushNotificationsArray = ObjectParser.ArrayParseString(data["data"]["pushNotifications"]);
            this.notification.pushNotifications = new PushNotification[pushNotificationsArray.Length];
            pushNotificationsArray.ForEach((pushNotificationStr, i) =>
            {
                var pushNotification = pushNotificationStr.Split('|');
                this.notification.pushNotifications[i] = new PushNotification();
                this.notification.pushNotifications[i].startTimestamp = ObjectParser.LongParse(pushNotification[0]);
                this.notification.pushNotifications[i].id = ObjectParser.IntParse(pushNotification[1]);
                this.notification.pushNotifications[i].content = pushNotification[2];
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - menuItemsEvent -------</color>");
            // Four parts: start, end, id, content.
            var menuItemsEventArray = ObjectParser.ArrayParseString(data["data"]["menuItemsEvent"]);
            this.notification.menuItemEvents = new MenuItemEvent[menuItemsEventArray.Length];
            menuItemsEventArray.ForEach((menuItemsEventStr, i) =>
            {
                var menuItemsEvent = menuItemsEventStr.Split('|');
                this.notification.menuItemEvents[i] = new MenuItemEvent();
                this.notification.menuItemEvents[i].startTimestamp = ObjectParser.IntParse(menuItemsEvent[0]);
                this.notification.menuItemEvents[i].endTimestamp = ObjectParser.IntParse(menuItemsEvent[1]);
                this.notification.menuItemEvents[i].id = ObjectParser.IntParse(menuItemsEvent[2]);
                this.notification.menuItemEvents[i].content = menuItemsEvent[3];
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - urgentStage -------</color>");
            // The order differs from the other lists: stageId comes first, then start and end.
            var urgentStageArray = ObjectParser.ArrayParseString(data["data"]["urgentStage"]);
            this.notification.urgentStages = new UrgentStage[urgentStageArray.Length];
            urgentStageArray.ForEach((urgentStageStr, i) =>
            {
                var urgentStage = urgentStageStr.Split('|');
                this.notification.urgentStages[i] = new UrgentStage();
                this.notification.urgentStages[i].startTimestamp = ObjectParser.IntParse(urgentStage[1]);
                this.notification.urgentStages[i].endTimestamp = ObjectParser.IntParse(urgentStage[2]);
                this.notification.urgentStages[i].stageId = ObjectParser.IntParse(urgentStage[0]);
            });

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - nextRegularRewardTime -------</color>");
            // Both values default to 0 when absent, and the time is read as long.
            this.nextRegularRewardTime = (data["data"]["nextRegularRewardTime"] != null)? ObjectParser.LongParse(data["data"]["nextRegularRewardTime"]) : 0;
            this.nextRegularRewardCount = (data["data"]["nextRegularRewardCount"] != null)? ObjectParser.IntParse(data["data"]["nextRegularRewardCount"]):0;

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - floorStory -------</color>");
            // Five parts: floorId, storyId, showOrder, showPosition, showTime; showTime is parsed
            // as double and narrowed to float.
            var floorStoryArray = ObjectParser.ArrayParseString(data["data"]["floorStory"]);
            this.floorStory = new FloorStory[floorStoryArray.Length];
            floorStoryArray.ForEach( (storyStr,i) =>
                {
                    var story = storyStr.Split('|');
                    this.floorStory[i] = new FloorStory();
                    this.floorStory[i].floorId = ObjectParser.IntParse(story[0]);
                    this.floorStory[i].storyId = ObjectParser.IntParse(story[1]);
                    this.floorStory[i].showOrder = ObjectParser.IntParse(story[2]);
                    this.floorStory[i].showPosition = ObjectParser.IntParse(story[3]);
                    this.floorStory[i].showTime = (float)ObjectParser.DoubleParse(story[4]);
                });

            // floorVideo is optional and tolerant of short entries: each field is filled only when
            // the entry has enough parts, so "12|v" sets floorID 12 and videoUrl "v" and leaves
            // the rest unset.
            if (data["data"]["floorVideo"] != null)
            {
                var floorVideoDataArray = ObjectParser.ArrayParseString(data["data"]["floorVideo"]);
                floorVideoes = new FloorVideo[floorVideoDataArray.Length];
                for (int i = 0; i < floorVideoDataArray.Length; i++)
                {
                    string[] videoArray = floorVideoDataArray[i].Split('|');
                    floorVideoes[i] = new FloorVideo();

                    if (videoArray.Length >= 1)
                    {
                        floorVideoes[i].floorID = ObjectParser.IntParse(videoArray[0]);
                    }
                    if (videoArray.Length >= 2)
                    {
                        floorVideoes[i].videoUrl = videoArray[1] ?? string.Empty;
                    }
                    if (videoArray.Length >= 3)
                    {
                        floorVideoes[i].thumbnailUrl = videoArray[2] ?? string.Empty;
                    }
                    if (videoArray.Length >= 4)
                    {
                        floorVideoes[i].description = videoArray[3] ?? string.Empty;
                    }
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - eventShopMessages -------</color>");

            // Each event entry is "start|end|messages|link|banner", optionally followed by a
            // lucky-draw flag and a shop flag. The messages part is split on '^' and each piece
            // becomes its own ShopMessage sharing the entry's times, link, banner and flags;
            // "100|200|A^B|l|b" yields two messages, "A" and "B".
            List<ShopMessage> eventShopMessageList = new List<ShopMessage>();
            if(data["data"]["eventShopMessages"] != null && data["data"]["eventShopMessages"].IsArray)
            {
                for(var count = 0; count < data["data"]["eventShopMessages"].Count; count++)
                {
                    var eventShopMessageArray = ((string) data["data"]["eventShopMessages"][count]).Split('|');

                    var contentArr = (eventShopMessageArray[2]).Split('^');

                    for(int i = 0; i < contentArr.Length; i++)
                    {
                        ShopMessage shopMessage = new ShopMessage();
                        shopMessage.type = ShopMessage.MessageType.EventType;
                        shopMessage.message = contentArr[i];
                        shopMessage.startTime = ObjectParser.IntParse(eventShopMessageArray[0]);
                        shopMessage.endTime = ObjectParser.IntParse(eventShopMessageArray[1]);
                        shopMessage.hyperLink = eventShopMessageArray[3];
                        shopMessage.bannerUrl = eventShopMessageArray[4];
                        // The flags are optional trailing parts, each true only for 1.
                        if(eventShopMessageArray.Length > 5)
                            shopMessage.isLuckyDrawEvent = ObjectParser.IntParse(eventShopMessageArray[5]) == 1? true:false;
                        if(eventShopMessageArray.Length > 6)
                            shopMessage.isShopEvent = ObjectParser.IntParse(eventShopMessageArray[6]) == 1? true:false;

                        eventShopMessageList.Add(shopMessage);
                    }

                    // Reassigned after each entry from the growing list, so after the loop it
                    // holds every message of every entry; with no entries it stays null.
                    eventShopMessageArr = eventShopMessageList.ToArray();
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - normalShopMessages -------</color>");

            // Normal messages are plain strings, one ShopMessage each, with only message and type
            // set.
            if(data["data"]["normalShopMessages"] != null && data["data"]["normalShopMessages"].IsArray)
            {
                normalShopMessageArr = new ShopMessage[data["data"]["normalShopMessages"].Count];
                for(int i = 0; i < data["data"]["normalShopMessages"].Count; i++)
                {
                    ShopMessage shopMessage = new ShopMessage();
                    shopMessage.type = ShopMessage.MessageType.NormalType;
                    shopMessage.message = ObjectParser.ArrayParseString(data["data"]["normalShopMessages"])[i];

                    normalShopMessageArr[i] = shopMessage;
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - dailyMessage -------</color>");
            // Each of the three texts is copied only when it is a string node.
            if (data["data"]["dailyMessage"] != null && data["data"]["dailyMessage"].IsString)
            {
                this.notification.dailyMessage = (string)data["data"]["dailyMessage"];
            }

            if (data["data"]["rewardMessage"] != null && data["data"]["rewardMessage"].IsString)
            {
                this.notification.rewardMessage = (string)data["data"]["rewardMessage"];
            }

            if (data["data"]["friendRequestMessage"] != null && data["data"]["friendRequestMessage"].IsString)
            {
                this.notification.friendRequestMessage = (string)data["data"]["friendRequestMessage"];
            }



            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - monsters -------</color>");
            // The master tables share one pattern: when the key exists, each string entry is
            // handed to the matching type's ParseCustomArray in server order; a missing key leaves
            // that array unset.
            if (data["data"]["monsters"] != null)
            {
                this.monsters = new MonsterData[data["data"]["monsters"].Count];
                for (int i = 0; i < data["data"]["monsters"].Count; i++)
                {
                    this.monsters[i] = new MonsterData();
                    this.monsters[i].ParseCustomArray((string)data["data"]["monsters"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - monsterSkills -------</color>");
            if (data["data"]["monsterSkills"] != null)
            {
                this.monsterSkills = new MonsterSkillData[data["data"]["monsterSkills"].Count];
                for (int i = 0; i < data["data"]["monsterSkills"].Count; i++)
                {
                    this.monsterSkills[i] = new MonsterSkillData();
                    this.monsterSkills[i].ParseCustomArray((string)data["data"]["monsterSkills"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - stages -------</color>");
            if (data["data"]["stages"] != null)
            {
                this.stages = new StageData[data["data"]["stages"].Count];
                for (int i = 0; i < data["data"]["stages"].Count; i++)
                {
                    this.stages[i] = new StageData();
                    this.stages[i].ParseCustomArray((string)data["data"]["stages"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - floors -------</color>");
            if (data["data"]["floors"] != null)
            {
                this.floors = new FloorData[data["data"]["floors"].Count];
                for (int i = 0; i < data["data"]["floors"].Count; i++)
                {
                    this.floors[i] = new FloorData();
                    this.floors[i].ParseCustomArray((string)data["data"]["floors"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - enemySkills -------</color>");
            if (data["data"]["enemySkills"] != null)
            {
                this.enemySkills = new EnemySkillData[data["data"]["enemySkills"].Count];
                for (int i = 0; i < data["data"]["enemySkills"].Count; i++)
                {
                    this.enemySkills[i] = new EnemySkillData();
                    this.enemySkills[i].ParseCustomArray((string)data["data"]["enemySkills"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - activeSkills -------</color>");
            if (data["data"]["activeSkills"] != null)
            {
                this.activeSkills = new ActiveSkillData[data["data"]["activeSkills"].Count];
                for (int i = 0; i < data["data"]["activeSkills"].Count; i++)
                {
                    this.activeSkills[i] = new ActiveSkillData();
                    this.activeSkills[i].ParseCustomArray((string)data["data"]["activeSkills"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - eliminateSkills -------</color>");
            if (data["data"]["eliminateSkills"] != null)
            {
                this.eliminateSkills = new EliminateSkillData[data["data"]["eliminateSkills"].Count];
                for (int i = 0; i < data["data"]["eliminateSkills"].Count; i++)
                {
                    this.eliminateSkills[i] = new EliminateSkillData();
                    this.eliminateSkills[i].ParseCustomArray((string)data["data"]["eliminateSkills"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - leaderSkills -------</color>");
            if (data["data"]["leaderSkills"] != null)
            {
                this.leaderSkills = new LeaderSkillData[data["data"]["leaderSkills"].Count];
                for (int i = 0; i < data["data"]["leaderSkills"].Count; i++)
                {
                    this.leaderSkills[i] = new LeaderSkillData();
                    this.leaderSkills[i].ParseCustomArray((string)data["data"]["leaderSkills"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - feverSkills -------</color>");
            if (data["data"]["feverSkills"] != null)
            {
                this.feverSkills = new FeverSkillData[data["data"]["feverSkills"].Count];
                for (int i = 0; i < data["data"]["feverSkills"].Count; i++)
                {
                    this.feverSkills[i] = new FeverSkillData();
                    this.feverSkills[i].ParseCustomArray((string)data["data"]["feverSkills"][i]);
                }
            }
            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - items -------</color>");
            if (data["data"]["items"] != null)
            {
                this.itemData = new ItemData[data["data"]["items"].Count];
                for (int i = 0; i < data["data"]["items"].Count; i++)
                {
                    this.itemData[i] = new ItemData();
                    this.itemData[i].ParseCustomArray((string)data["data"]["items"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - l2d -------</color>");
            if (data["data"]["l2d"] != null)
            {
                this.live2dData = new Live2DData[data["data"]["l2d"].Count];
                for (int i = 0; i < data["data"]["l2d"].Count; i++)
                {
                    this.live2dData[i] = new Live2DData();
                    this.live2dData[i].ParseCustomArray((string)data["data"]["l2d"][i]);
                }
            }

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - monsterHash -------</color>");
            // The hash strings are read without a presence check.
            this.hashMonster = (string)data["data"]["hashMonster"];
            this.hashActiveSkills = (string)data["data"]["hashActiveSkills"];
            this.hashEliminateSkills = (string)data["data"]["hashEliminateSkills"];
            this.hashLeaderSkills = (string)data["data"]["hashLeaderSkills"];
            this.hashEnemySkills = (string)data["data"]["hashEnemySkills"];
            this.hashFeverSkills = (string)data["data"]["hashFeverSkills"];
            this.hashStageFloor = (string)data["data"]["hashStageFloor"];
            this.hashItem = (string)data["data"]["hashItem"];
            this.hashLive2d = (string)data["data"]["hashLive2d"];

            // Both server keys are optional and keep earlier values when absent.
            if (data["data"]["serverUniqueKey"] != null)
                this.serverUniqueKey = (string)data["data"]["serverUniqueKey"];

            if (data["data"]["newServerUniqueKey"] != null)
                this.newServerUniqueKey = (string)data["data"]["newServerUniqueKey"];

            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - cards -------</color>");
            // Collects each distinct monster id from the user's cards; IndexOf keeps repeats out
            // of the list.
            List<int> monsterIds = new List<int>();
            if (this.user.cards != null)
            {
                user.cards.ForEach (card =>
                {
                    if (monsterIds.IndexOf(card.monsterId) == -1)
                        monsterIds.Add(card.monsterId);
                });
            }
            Watchdog.Log("<color=#ffffffff> ------- LoginData - ParseJSON() - MonsterDeltaCheck -------</color>");
            // Runs after the user is parsed, since it relies on this.user.cards; with no cards the
            // array is empty and deltaMonsterList becomes an empty set.
            MonsterDeltaCheck (monsterIds.ToArray ());
        }

    }

    /// <summary>
    /// Envelope plus the user snapshot from the root, with no delta check.
    /// </summary>
    public class UserSyncData : BaseData
    {
        public UserDataExtend user;

        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);
        }
    }

    /// <summary>
    /// Profile of a user found by search, read from data.userData.
    /// </summary>
    public class UserSearchData : BaseData
    {
        public string uid;
        public string name;
        public int level;
        public string statusCaption;
        public int lastLogin;
        public Card helperCard;
        public bool isFriend;

        /// <summary>
        /// Every key under data.userData is read without a presence check, and isFriend must be a
        /// JSON boolean.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            data = data["data"]["userData"];
            this.uid = (string)data["uid"];
            this.name = (string)data["name"];
            this.level = ObjectParser.IntParse(data["level"]);
            this.statusCaption = (string)data["statusCaption"];
            this.lastLogin = ObjectParser.IntParse(data["lastLogin"]);
            this.helperCard = new Card();
            // helperCard arrives as a string handed to Card.ParsePorfotlioCard.
            this.helperCard.ParsePorfotlioCard((string)data["helperCard"]);
            this.isFriend = (bool)data["isFriend"];
        }
    }

    /// <summary>
    /// Another player's profile: the viewer's user data from "user" plus the friend's name, level,
    /// caption and top-5 monster lists from "data".
    /// </summary>
    public class FriendPortfolioData : BaseData
    {
        // portfolio data.
        public UserDataDetail user;
        public int uid;
        public string name;
        public string statusCaption;
        public int level;
        /// <summary>
        /// One inner array per '|' entry, holding that entry's '#'-separated numbers, cardId then
        /// monsterId per the comments below.
        /// </summary>
        public int[][] top5UsedMonster;
        public int[][] top5LeaderMonster;
        public int[][] top5UsedHelperMonster;

        /// <summary>
        /// The user comes from the root's "user" child, not from the root as in the UserDataExtend
        /// classes; the profile fields come from "data".
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            this.uid = ObjectParser.IntParse(data["data"]["uid"]);
            this.name = (string)data["data"]["name"];
            this.statusCaption = (string)data["data"]["statusCaption"];
            this.level = ObjectParser.IntParse(data["data"]["level"]);

            // An empty string leaves top5UsedMonster null; the node must exist, since its text is
            // taken before the test.
            if (!string.IsNullOrEmpty(data ["data"] ["top5UsedMonsterId"].ToString()))
            {
                // (cardId as int) # (monsterId as int) | ......
                var top5String = ((string)data["data"]["top5UsedMonsterId"]).Split('|');

                // Example: "12#34|56#78" gives [[12, 34], [56, 78]].
                this.top5UsedMonster = new int[top5String.Length][];

                top5String.ForEach((str, i) =>
                {
                    this.top5UsedMonster[i] = new int[2];
                    this.top5UsedMonster[i] = ObjectParser.CustomArrayParseInt(str, '#'); // cardId & monsterId
                }
                );

            }

            // Same format and rules as top5UsedMonsterId.
            if (!string.IsNullOrEmpty(data ["data"] ["top5LeaderMonsterId"].ToString()))
            {
                var top5LeaderString = ((string)data["data"]["top5LeaderMonsterId"]).Split('|');

                this.top5LeaderMonster = new int[top5LeaderString.Length][];

                top5LeaderString.ForEach((str, i) =>
                {
                    this.top5LeaderMonster[i] = new int[2];
                    this.top5LeaderMonster[i] = ObjectParser.CustomArrayParseInt(str, '#'); // cardId & monsterId
                }
                );
            }

            // Same format again, for helper usage.
            if (!string.IsNullOrEmpty(data ["data"] ["top5UsedHelperMonsterId"].ToString ()))
            {
                var top5UsedHelperString = ((string)data["data"]["top5UsedHelperMonsterId"]).Split('|');

                this.top5UsedHelperMonster = new int[top5UsedHelperString.Length][];

                top5UsedHelperString.ForEach((str, i) =>
                {
                    this.top5UsedHelperMonster[i] = new int[2];
                    this.top5UsedHelperMonster[i] = ObjectParser.CustomArrayParseInt(str, '#'); // cardId & monsterId
                }
                );
            }

        }
    }

    /// <summary>
    /// The player's own statistics page: user data from "user" and counters, top-5 lists, story
    /// progress and top friend from "data".
    /// </summary>
    public class UserPortfolioData : BaseData
    {
        // portfolio data.
        public UserDataDetail user;
        public int maxDamage;
        public int maxCombo;
        public int maxComboChain;
        public int loginCount;
        public int continuousLoginCount;
        public int noOfMaxCard;
        public int noOfSixStarCard;
        public int unlockCard;
        public int totalCard;
        public int[][] top5UsedMonster;
        public int[][] top5LeaderMonster;
        public int[][] top5UsedHelperMonster;
        public int wonCount;
        public int staminaTotalUse;
        public int diamondLuckydraw;
        public int diamondFriendExtend;
        public int diamondInventoryExtend;
        public int mergeCount;
        public int askGuidanceCount;
		/// <summary>
		/// Two entries: floorId, then percent.
		/// </summary>
		public int[] mainStoryProgress;
        public int noOfSixStarMaxCard;
        public string fbUid;
        public string fbEmail;
        public string fbName;
        public int combo10Count;
        public int combo20Count;
        public int combo30Count;
        public int use3DiamondBricks;
        public float highestAttackRatio;
        /// <summary>
        /// A struct; it stays at its defaults when the source string has fewer than seven parts.
        /// </summary>
        public TopFriend topUsedFriend;
        public int inGameFriendsCount;
        public int fbFriendsCount;
        public float maxMonsterDmgRate;

        #region Struct
        public struct TopFriend
        {
            public string uid;
            public string name;
            public int level;
            public string status;
            public int useCount;
            public Card friendCard;
            public int lastLogin;
        }
        #endregion Struct

        /// <summary>
        /// Plain counters are parsed without presence checks; list-like strings are parsed only
        /// when non-empty, and the combo and ratio figures are read only when VersionConfig.VERSION
        /// compares at or above 1.1.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            this.maxDamage = ObjectParser.IntParse(data["data"]["maxDamage"]);
            this.maxCombo = ObjectParser.IntParse(data["data"]["maxCombo"]);
            this.maxComboChain = ObjectParser.IntParse(data["data"]["maxComboChain"]);
            this.loginCount = ObjectParser.IntParse(data["data"]["loginCount"]);
            this.continuousLoginCount = ObjectParser.IntParse(data["data"]["continuousLoginCount"]);
            this.noOfMaxCard = ObjectParser.IntParse(data["data"]["noOfMaxCard"]);
            this.noOfSixStarCard = ObjectParser.IntParse(data["data"]["noOfSixStarCard"]);
            this.noOfSixStarMaxCard = ObjectParser.IntParse(data["data"]["noOfSixStarMaxCard"]);
            // fbuid is copied without a presence check; fbEmail and fbName only when present.
            fbUid = (string)data["data"]["fbuid"];
            if (data["data"]["fbEmail"] != null)
            {
                fbEmail = (string)data["data"]["fbEmail"];
            }
    
            if (data["data"]["fbName"] != null)
            {
                fbName = (string)data["data"]["fbName"];
            }

            // Format "unlocked|total": "30|120" gives unlockCard 30 and totalCard 120.
            if (!string.IsNullOrEmpty(data ["data"] ["unlockCard"].ToString ()))
            {
                var unlockStrSpilt = ((string)data["data"]["unlockCard"]).Split('|');
                this.unlockCard = ObjectParser.IntParse(unlockStrSpilt[0]);
                this.totalCard = ObjectParser.IntParse(unlockStrSpilt[1]);
            }

            // Top-5 lists use the "a#b|c#d" format shown in FriendPortfolioData, and each stays
            // null when its string is empty.
            if (!string.IsNullOrEmpty(data ["data"] ["top5UsedMonsterId"].ToString()))
            {
                // (cardId as int) # (monsterId as int) | ......
                var top5String = ((string)data["data"]["top5UsedMonsterId"]).Split('|');

                this.top5UsedMonster = new int[top5String.Length][];

                top5String.ForEach((str, i) =>
                {
                    this.top5UsedMonster[i] = new int[2];
                    this.top5UsedMonster[i] = ObjectParser.CustomArrayParseInt(str, '#'); // cardId & monsterId
                }
                );

            }

            if (!string.IsNullOrEmpty(data ["data"] ["top5LeaderMonsterId"].ToString()))
            {
                var top5LeaderString = ((string)data["data"]["top5LeaderMonsterId"]).Split('|');

                this.top5LeaderMonster = new int[top5LeaderString.Length][];

                top5LeaderString.ForEach((str, i) =>
                {
                    this.top5LeaderMonster[i] = new int[2];
                    this.top5LeaderMonster[i] = ObjectParser.CustomArrayParseInt(str, '#'); // cardId & monsterId
                }
                );
            }

            if (!string.IsNullOrEmpty(data ["data"] ["top5UsedHelperMonsterId"].ToString ()))
            {
                var top5UsedHelperString = ((string)data["data"]["top5UsedHelperMonsterId"]).Split('|');

                this.top5UsedHelperMonster = new int[top5UsedHelperString.Length][];

                top5UsedHelperString.ForEach((str, i) =>
                {
                    this.top5UsedHelperMonster[i] = new int[2];
                    this.top5UsedHelperMonster[i] = ObjectParser.CustomArrayParseInt(str, '#'); // cardId & monsterId
                }
                );
            }


            this.wonCount = ObjectParser.IntParse(data["data"]["wonCount"]);
            this.staminaTotalUse = ObjectParser.IntParse(data["data"]["staminaTotalUse"]);
            this.diamondLuckydraw = ObjectParser.IntParse(data["data"]["diamondLuckydraw"]);
            this.diamondFriendExtend = ObjectParser.IntParse(data["data"]["diamondFriendExtend"]);
            this.diamondInventoryExtend = ObjectParser.IntParse(data["data"]["diamondInventoryExtend"]);
            this.mergeCount = ObjectParser.IntParse(data["data"]["mergeCount"]);
            this.askGuidanceCount = ObjectParser.IntParse(data["data"]["askGuidanceCount"]);
			// Format "floorId|percent": "12|80" gives [12, 80].
			if (!string.IsNullOrEmpty(data ["data"] ["mainStoryProgress"].ToString())) 
			{
				var mainStoryProgressString = ((string)data["data"]["mainStoryProgress"]).Split('|');
				this.mainStoryProgress = new int[2];
                    this.mainStoryProgress[0] = ObjectParser.IntParse(mainStoryProgressString[0]); // floorId
                    this.mainStoryProgress[1] = ObjectParser.IntParse(mainStoryProgressString[1]); // percent
            }

            // The entry needs seven '|' parts in the order of the comment below; lastLogin sits at
            // position 5, and the seventh part, the card, goes to Card.ParsePorfotlioCard.
            if (!string.IsNullOrEmpty(data ["data"] ["topUsedFriendUId"].ToString())) {
                var topUsedFriendString = ((string) data ["data"] ["topUsedFriendUId"]).Split('|');
                
                // uid | name | level | status | useCount | lastLogin | card
                if(topUsedFriendString.Length >= 7)
                {
                    this.topUsedFriend = new TopFriend();
                    this.topUsedFriend.uid = topUsedFriendString[0];
                    this.topUsedFriend.name = topUsedFriendString[1];
                    this.topUsedFriend.level = ObjectParser.IntParse(topUsedFriendString[2]);
                    this.topUsedFriend.status = topUsedFriendString[3];
                    this.topUsedFriend.useCount = ObjectParser.IntParse(topUsedFriendString[4]);
                    this.topUsedFriend.lastLogin = ObjectParser.IntParse(topUsedFriendString[5]);

                    this.topUsedFriend.friendCard = new Card();
                    this.topUsedFriend.friendCard.ParsePorfotlioCard(topUsedFriendString[6]);
                }

            }

            // These statistics are read only when VERSION compares at or above 1.1; otherwise they
            // stay at 0.
            if(VersionConfig.VERSION.CompareTo(1.1) >= 0)
            {
                this.combo10Count = ObjectParser.IntParse(data["data"]["combo10Count"]);
                this.combo20Count = ObjectParser.IntParse(data["data"]["combo20Count"]);
                this.combo30Count = ObjectParser.IntParse(data["data"]["combo30Count"]);
                this.use3DiamondBricks = ObjectParser.IntParse(data["data"]["use3DiamondBricks"]);
                // Both ratios are parsed as double and narrowed to float.
                this.highestAttackRatio = (float)ObjectParser.DoubleParse(data["data"]["highestAttackRatio"]);
                this.maxMonsterDmgRate = (float)ObjectParser.DoubleParse(data["data"]["maxMonsterDmgRate"]);

                this.inGameFriendsCount = ObjectParser.IntParse(data["data"]["inGameFriendsCount"]);
                this.fbFriendsCount = ObjectParser.IntParse(data["data"]["fbFriendsCount"]);
            }

        }
    }

    /// <summary>
    /// Friend or helper list: an optional user snapshot and one FriendData per entry.
    /// </summary>
    public class FriendListData : BaseData
    {
        public UserDataDetail user;
        public FriendData[] friends;
        /// <summary>
        /// Accepts two shapes: "data" as an array of friend strings, or "data" as an object whose
        /// "helpers" member is that array.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            // user is optional here and stays null when absent.
            if (data["user"] != null)
            {
                this.user = new UserDataDetail();
                this.user.ParseJSON(data["user"]);
            }

            data = data["data"];

            if (data != null && data.IsObject && data["helpers"] != null)
                data = data["helpers"];

            // Any other shape, a missing "data" included, yields an empty friends array and
            // returns before the delta check, leaving deltaMonsterList unchanged.
            if (data == null || data.IsArray == false)
            {
                this.friends = new FriendData[0];
                return;
            }

            this.friends = new FriendData[data.Count];

            for (int i = 0; i < this.friends.Length; i++)
            {
                this.friends[i] = new FriendData();
                this.friends[i].ParseCustomArray((string)data[i]);
            }

            // Helper monster ids are added as they come, repeats included; MonsterDeltaCheck's set
            // removes the duplicates.
            List<int> monsterIds = new List<int>();
            friends.ForEach(friend => 
            {
                monsterIds.Add(friend.helperCardObj.monsterId);
            });

            MonsterDeltaCheck(monsterIds.ToArray());

        }

    }


    /// <summary>
    /// Account binding result: whether an account exists, its uid and an optional message, plus
    /// server key and login token.
    /// </summary>
    public class BindData : BaseData
    {
        public bool isExist;
        public string uid;
        public string serverUniqueKey;
        public string loginToken;
        public string kickMessage;

        /// <summary>
        /// exist must be a boolean; uid and the optional kickMessage are read only when it is true,
        /// while serverUniqueKey and loginToken are read either way.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.isExist = (bool)data["data"]["exist"];
            if (this.isExist)
            {
                this.uid = (string)data["data"]["uid"];
                if (data["data"]["message"] != null)
                {
                    this.kickMessage = (string)data["data"]["message"];
                }
            }


            this.serverUniqueKey = (string)data["data"]["serverUniqueKey"];
            this.loginToken = (string)data["data"]["loginToken"];
        }
    }

    /// <summary>
    /// Only serverUniqueKey is filled; email keeps its default.
    /// </summary>
    public class RebindData : BaseData
    {
        public string serverUniqueKey;
        public string email;

        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.serverUniqueKey = (string)data["data"]["serverUniqueKey"];
        }
    }

    /// <summary>
    /// Existence check for an account: uid, name and last login when it exists, plus keys and
    /// token.
    /// </summary>
    public class CheckExistData : BaseData
    {
        public bool isExist;
        public string uid;
        public string name;
        public int lastLogin;
        public string serverUniqueKey;
        public string newServerUniqueKey;
        public string loginToken;

        /// <summary>
        /// As in BindData, uid, name and lastLogin are read only when exist is true; lastLogin must
        /// be a numeric string, since it goes through int.Parse rather than ObjectParser.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.isExist = (bool)data["data"]["exist"];
            if (this.isExist)
            {
                this.uid = (string)data["data"]["uid"];
                this.name = (string)data["data"]["name"];
                this.lastLogin = int.Parse((string)data["data"]["lastLogin"]);
            }

            if (data["data"]["serverUniqueKey"] != null)
            {
                this.serverUniqueKey = (string)data["data"]["serverUniqueKey"];
            }

            if (data["data"]["newServerUniqueKey"] != null)
            {
                this.newServerUniqueKey = (string)data["data"]["newServerUniqueKey"];
            }
            
            // loginToken is read without a presence check, unlike the two keys above.
            this.loginToken = (string)data["data"]["loginToken"];
        }
    }

    //Merge, summon
    public class DrawCardData : BaseData
    {

        public UserDataExtend user;
        public Card[] newCards;
        /// <summary>
        /// After ParseJSON runs, this refers to YPData.userData.collectedMonsterIds as it stood
        /// before the response was compared.
        /// </summary>
        public List<int> notCollectCard = new List<int>();

        /// <summary>
        /// Captures the user's collected ids first, then parses the new cards, and finally stores
        /// in YPData.userData.notCollectedMonsterIds the ids the response lists as collected that
        /// were not collected before.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            // Assigning a List copies the reference, not the contents, so this is the same list
            // object as YPData.userData.collectedMonsterIds.
            notCollectCard = YPData.userData.collectedMonsterIds;
            var notCollectAfter = new List<int>();

            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);
            
            List<int> monsterIds = new List<int>();

            // Cards need both "cardList" and "cardIds"; cardIds pairs with cardList by index and
            // must be at least as long.
            if (data["data"] != null && data["data"]["cardList"] != null && data["data"]["cardIds"] != null)
            {
                this.newCards = new Card[data["data"]["cardList"].Count];
                var cardIds = ObjectParser.ArrayParseInt(data["data"]["cardIds"]);
                for (int i = 0; i < data["data"]["cardList"].Count; i++)
                {
                    this.newCards[i] = new Card();
                    this.newCards[i].ParseJSON(data["data"]["cardList"][i]);
                    // The card id comes from the parallel cardIds array and overrides whatever
                    // Card.ParseJSON set.
                    this.newCards[i].cardId = cardIds[i];
                    monsterIds.Add(this.newCards[i].monsterId);
                }
            }
            else
            {
                this.newCards = new Card[0];
            }

            // Example: collected before [1, 2], response [1, 2, 5] gives notCollectedMonsterIds
            // [5]. Without "userData.collectedMonsterIds" that field is left untouched.
            if (data["userData"] != null && data["userData"]["collectedMonsterIds"] != null)
            {
                List<int> newCollected = new List<int>();
                
                newCollected.AddRange(ObjectParser.ArrayParseInt(data["userData"]["collectedMonsterIds"]));

                for (int i = 0; i < newCollected.Count; i++)
                {
                    if (!notCollectCard.Contains(newCollected[i]))
                    {
                        notCollectAfter.Add(newCollected[i]);
                    }
                }
                YPData.userData.notCollectedMonsterIds = notCollectAfter;
            }

            // Every new card's monster id is passed, repeats included; the set removes them.
            MonsterDeltaCheck(monsterIds.ToArray());
        }
    }

    /// <summary>
    /// Inventory sync: user snapshot plus a delta check over the distinct monster ids of the user's
    /// cards.
    /// </summary>
    public class UserInventorySyncData : BaseData
    {
        public UserDataExtend user;

        /// <summary>
        /// user.cards must be non-null after parsing, since the loop below runs without a check.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            List<int> monsterIds = new List<int>();
            user.cards.ForEach(card => 
            {
                if (monsterIds.IndexOf(card.monsterId) == -1)
                    monsterIds.Add(card.monsterId);
            });

            MonsterDeltaCheck(monsterIds.ToArray());

        }

    }

    // DiamondList
    public class DiamondListData : BaseData
    {
        #region Struct
        /// <summary>
        /// One purchasable diamond pack as listed by the server.
        /// </summary>
        public struct DiamondItem
        {
            public int itemId;
            public int diamonds;
            public string productIdentifier;
            public string platform;
        }
        #endregion Struct

        public DiamondItem[] items;

        /// <summary>
        /// "data" must be an array of "itemId|diamonds|productIdentifier|platform" strings, so
        /// "1|60|p|q" gives itemId 1 and diamonds 60. The two numbers use int.Parse, which throws
        /// on non-numeric text.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.items = new DiamondItem[data["data"].Count];

            for (int i = 0; i < this.items.Length; i++)
            {
                string[] itemStr = ((string)data["data"][i]).Split('|');

                this.items[i] = new DiamondItem();
                this.items[i].itemId = int.Parse(itemStr[0]);
                this.items[i].diamonds = int.Parse(itemStr[1]);
                this.items[i].productIdentifier = itemStr[2];
                this.items[i].platform = itemStr[3];
            }
        }
    }

    /// <summary>
    /// Purchase result: user data from "user" and the diamond count from "data.beforeDiamond".
    /// </summary>
    public class DiamondPurchaseData : BaseData
    {
        public UserDataDetail user;
        public int beforeDiamond;

        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);


            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            this.beforeDiamond = ObjectParser.IntParse(data["data"]["beforeDiamond"]);
        }
    }

    // Lottery & MisionReward Class
    public class RewardListData : BaseData
    {
        public UserDataDetail user;
        public RewardItemData[] items1;
        public MissionRewardItemData[] items2;
        
        /// <summary>
        /// bonusReward entries fill items1 as RewardItemData and missionReward entries fill items2
        /// as MissionRewardItemData; either list may be missing and then stays null.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            if (data["data"] != null)
            {
                var little = data["data"]["bonusReward"];
                if (data["data"]["bonusReward"] != null)
                {
                    this.items1 = new RewardItemData[little.Count];
                    for (int i = 0; i < this.items1.Length; i++)
                    {
                        this.items1[i] = new RewardItemData();
                        this.items1[i].ParseCustomArray((string)little[i]);
                    }
                }

                var big = data["data"]["missionReward"];
                if (data["data"]["missionReward"] != null)
                {
                    this.items2 = new MissionRewardItemData[big.Count];
                    for (int i = 0; i < this.items2.Length; i++)
                    {
                        this.items2[i] = new MissionRewardItemData();
                        this.items2[i].ParseCustomArray((string)big[i]);
                    }
                }
            }
        }

    }

    //Mission
    public class MissionRewardListData : BaseData
    {
        public UserDataDetail user;
        public MissionRewardItemData[] items;

        /// <summary>
        /// "data" is read as an array of strings, each handed to
        /// MissionRewardItemData.ParseCustomArray.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            if (data["data"] != null)
            {
                this.items = new MissionRewardItemData[data["data"].Count];
                for (int i = 0; i < this.items.Length; i++)
                {
                    this.items[i] = new MissionRewardItemData();
                    this.items[i].ParseCustomArray((string)data["data"][i]);
                }
            }

        }
    }

	/// <summary>
	/// Reward claim result: user snapshot plus a RewardItemResult summing the resources and cards
	/// granted.
	/// </summary>
	public class RewardClaimData : BaseData
	{
		public UserDataExtend user;
		public RewardItemResult rewardResult;
		public List<int> notCollectCard = new List<int>();
		/// <summary>
		/// A field, not a local: ids from earlier ParseJSON calls on the same object stay in the
		/// list and are passed again.
		/// </summary>
		List<int> monsterIds = new List<int>();
		/// <summary>
		/// Sums rewards from "data" into a fresh rewardResult, then updates collection state and
		/// the new-card list in YPData.userData and asks the menu controller to refresh user data.
		/// </summary>
		public void ParseJSON(JsonData data)
		{
            notCollectCard = YPData.userData.collectedMonsterIds;
            var notCollectAfter = new List<int>();
            base.ParseJSON(data);

			this.user = new UserDataExtend();
			this.user.ParseJSON(data);

			this.rewardResult = new RewardItemResult();
			// With more than two members, "data" is only counted as a multi-type reward: multiType
			// goes up by one and none of the per-resource keys below are read, so no cards reach
			// monsterIds.
			if (data ["data"].Count > 2) { //後端用hardcode
				this.rewardResult.multiType += 1;
			} else {
				// Each resource is added to the fresh rewardResult's counter, so a missing key
				// adds nothing.
				if (data ["data"] ["diamond"] != null) {
					this.rewardResult.diamonds += ObjectParser.IntParse (data ["data"] ["diamond"]);
				}

				if (data ["data"] ["coin"] != null) {
					this.rewardResult.coins += ObjectParser.IntParse (data ["data"] ["coin"]);
				}

				if (data ["data"] ["cardList"] != null) {
					if (this.rewardResult.cards == null) {
						// 如果沒有先宣告过list，则new一个list
						this.rewardResult.cards = new List<Card> ();
					}
					// Cards are appended, and their monster ids recorded for the delta check and
					// the new-card list.
					for (int i = 0; i < data ["data"] ["cardList"].Count; i++) {
						var card = new Card ();
						card.ParseJSON (data ["data"] ["cardList"] [i]);
						this.rewardResult.cards.Add (card);
						monsterIds.Add (card.monsterId);
					}

				}
			
				if (data ["data"] ["soul"] != null) {
					this.rewardResult.soul += ObjectParser.IntParse (data ["data"] ["soul"]);
				}

				if (data ["data"] ["stamina"] != null) {
					this.rewardResult.stamina += ObjectParser.IntParse (data ["data"] ["stamina"]);
				}
				if (data ["data"] ["friendPoint"] != null) {
					this.rewardResult.friendPoint += ObjectParser.IntParse (data ["data"] ["friendPoint"]);
				}
				if (data ["data"] ["inventoryCapcity"] != null) {
					this.rewardResult.inventorySize += ObjectParser.IntParse (data ["data"] ["inventoryCapcity"]);
				}
				if (data ["data"] ["friendCapcity"] != null) {
					this.rewardResult.friendCapacity += ObjectParser.IntParse (data ["data"] ["friendCapcity"]);
				}

				// Each item overwrites live2dID and adds its qty to live2d: items {itemId 5, qty
				// 2} then {itemId 6, qty 1} leave live2dID 6 and live2d 3.
				if (data ["data"] ["item"] != null) {
					var dataItem = data ["data"] ["item"];
					for (int i = 0; i < dataItem.Count; i++) {
						this.rewardResult.live2dID = ObjectParser.IntParse (dataItem [i] ["itemId"]);
						this.rewardResult.live2d += ObjectParser.IntParse (dataItem [i] ["qty"]);
					}
					   
				}
				// Only the first card of seriesCardList is read; if luckydrawCardList is also
				// present, its first card replaces this one in card.
				if (data ["data"] ["seriesCardList"] != null) {
					this.rewardResult.series += 1;
					var card = new Card ();
					card.ParseJSON (data ["data"] ["seriesCardList"] [0]);
					this.rewardResult.card = card;
				}
				if (data ["data"] ["luckydrawCardList"] != null) {
					this.rewardResult.summon += 1;
					var card = new Card ();
					card.ParseJSON (data ["data"] ["luckydrawCardList"] [0]);
					this.rewardResult.card = card;
				}

			}
            MonsterDeltaCheck(monsterIds.ToArray());
            List<int> notCollected = new List<int>();

            // "userData.collectedMonsterIds" is read without a presence check; ids in it that were
            // not collected before this call become notCollectedMonsterIds.
            notCollected = ObjectParser.ArrayParseInt(data["userData"]["collectedMonsterIds"]).ToList ();
            for (int i = 0; i < notCollected.Count; i++)
            {
                if (!notCollectCard.Contains(notCollected[i]))
                {
                    notCollectAfter.Add(notCollected[i]);
                }
            }

            YPData.userData.notCollectedMonsterIds = notCollectAfter;
            // The new monster ids are appended to newCardList rather than replacing its entries.
            YPData.userData.newCardList.AddRange(monsterIds);
            // UpdateUserData on the menu controller singleton runs as part of parsing, after the
            // shared user data above has been updated.
            MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();

            MonsterDeltaCheck(monsterIds.ToArray());
        }


	}

    /// <summary>
    /// Monster master table read from a "monsters" array at the response root.
    /// </summary>
    public class MonstersData : BaseData
    {
        public MonsterData[] monsters;

        /// <summary>
        /// ParseJson, with this casing, first calls the inherited BaseData.ParseJSON, then reads
        /// "monsters" from the root rather than from "data"; the key must exist.
        /// </summary>
        public void ParseJson(JsonData data)
        {
            ParseJSON(data);

            this.monsters = new MonsterData[data["monsters"].Count];
            for (int i = 0; i < this.monsters.Length; i++)
            {
                this.monsters[i] = new MonsterData();
                this.monsters[i].ParseCustomArray((string)data["monsters"][i]);
            }
        }
    }

    /// <summary>
    /// Declares only the feverSkills array; no parser here fills it.
    /// </summary>
    public class FeverSkillsData : BaseData
    {
        public FeverSkillData[] feverSkills;
    }
	public class FloorsData : BaseData
	{
		public FloorData[] floors;
		/// <summary>
		/// Like MonstersData, reads "floors" from the root after the envelope, then runs the delta
		/// check on each floor's distinct monsterIconId.
		/// </summary>
		public void ParseJson(JsonData data)
		{
			ParseJSON(data);

			this.floors = new FloorData[data["floors"].Count];
			for (int i = 0; i < this.floors.Length; i++)
			{
				this.floors[i] = new FloorData();
				this.floors[i].ParseCustomArray((string)data["floors"][i]);
			}
            List<int> monsterIds = new List<int>();
            floors.ForEach(floor =>
            {
                if (monsterIds.IndexOf(floor.monsterIconId) == -1)
                    monsterIds.Add(floor.monsterIconId);
            });

            MonsterDeltaCheck(monsterIds.ToArray());
        }
	}


    /// <summary>
    /// Floor start data: floor details, helper card, limits, enemy pool, enemies and waves. Waves
    /// refer to enemies by id, so enemies are parsed first.
    /// </summary>
    public class FloorEnterReturnData : BaseData
    {
        public UserDataExtend user;
        public Card helper;
        public FloorDetailData floor;
        public FloorLimit[] floorLimit;
        public Achievement[] achievement;
        public RandomAchievement[] randomAchievement;
        public FloorEnterReturnDataWave[] waves;
        public FloorEnterReturnDataEnemy[] enemies;
		/// <summary>
		/// One int row per '|'-joined entry of "enemyPool"; null when the key is missing or the
		/// list is empty.
		/// </summary>
		public int[][] enemyPool;

        #region Struct

        public struct FloorDetailData
        {
            public int floorId;
            public string title;
            public int stageId;
            public int zoneId;
            public int noOfWaves;
            public int stamina;
            public int floorExp;
            public int floorCoin;
            public bool isFever;
            public int feverMode;
            public int feverBonus;
            public bool isRank;
            public string script;
            /// <summary>
            /// Per wave, the '|' parts of one '#' section; positions 0, 1 and 2 feed stagePosition,
            /// prevStagePosition and nextStagePosition.
            /// </summary>
            public string[][] wavePositionList;
            public string bgmName;
            public int brickType;
            public string bossBgmName;
            public string floorHash;
        }

        public struct FloorEnterReturnDataWave
        {
            public string prevStagePosition;
            public string stagePosition;
            public string nextStagePosition;
            public FloorEnterReturnDataWaveEnemy[] enemies;
        }

        public struct FloorEnterReturnDataWaveEnemy
        {
            public int enemyId;
            /// <summary>
            /// A copy of the matching FloorEnterReturnDataEnemy, since that type is a struct; later
            /// changes to the enemies array do not reach it.
            /// </summary>
            public FloorEnterReturnDataEnemy enemy;
            public int pos;
            public LootType dropType;
            public int dropId;
            public int dropQantity;
        }

        public struct FloorEnterReturnDataEnemy
        {
            public int id;
			public int enemyId;
            public int monsterId;
            public string name;
            public int level;
            public int sequence;
            public bool isFly;
            public AttributeType attribute;
            public RacialType race;
            public int hp;
            public int att;
            public int def;
            public int ncd;
            public int icd;
			public int positionIndex;
			/// <summary>
			/// -1 when the source value is 0, otherwise 0.
			/// </summary>
			public int subIndex;
			public int characteristic;
			public int powerEffId;
			public int size;
			public bool isBoss;
        }

        public struct Achievement
        {
            public int type;
            public int relatedId;
            public int value;
            public int prizeId;
            public int prizeValue;
        }

        public struct RandomAchievement
        {
            public int type;
            public int relatedId;
            public int value;
        }

        public struct FloorLimit
        {
            public int type;
            public int value;
        }

        #endregion Struct

        /// <summary>
        /// Reads floor details, helper, limits, enemy pool, enemies and waves in that order from
        /// "data", each guarded against a missing "data". Waves depend on floor.wavePositionList
        /// and on enemies, which are read before them.
        /// </summary>
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            // User
            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

			// FloorDetail
			//  wave_position_list : position / previous position / next position
			this.floor = new FloorDetailData();
            // floor is a struct created above, so without "floor" in the response it stays all
            // defaults.
            if (data["data"] != null && data["data"]["floor"] != null)
            {
                var floorTemp = data["data"]["floor"];

                if (floorTemp["floorId"] != null)
                    this.floor.floorId = ObjectParser.IntParse(floorTemp["floorId"]);

                if (floorTemp["title"] != null)
                    this.floor.title = (string)floorTemp["title"];

                if (floorTemp["stageId"] != null)
                    this.floor.stageId = ObjectParser.IntParse(floorTemp["stageId"]);

                if (floorTemp["zoneId"] != null)
                    this.floor.zoneId = ObjectParser.IntParse(floorTemp["zoneId"]);

                if (floorTemp["noOfWaves"] != null)
                    this.floor.noOfWaves = ObjectParser.IntParse(floorTemp["noOfWaves"]);

                if (floorTemp["stamina"] != null)
                    this.floor.stamina = ObjectParser.IntParse(floorTemp["stamina"]);

                if (floorTemp["floorExp"] != null)
                    this.floor.floorExp = ObjectParser.IntParse(floorTemp["floorExp"]);

                if (floorTemp["floorCoin"] != null)
                    this.floor.floorCoin = ObjectParser.IntParse(floorTemp["floorCoin"]);

                // 1 means true and any other number false; isRank below follows the same rule.
                if (floorTemp["isFever"] != null)
                    this.floor.isFever = ObjectParser.IntParse(floorTemp["isFever"]) == 1 ? true : false;

                if (floorTemp["feverMode"] != null)
                    this.floor.feverMode = ObjectParser.IntParse(floorTemp["feverMode"]);

                if (floorTemp["feverBonus"] != null)
                    this.floor.feverBonus = ObjectParser.IntParse(floorTemp["feverBonus"]);

                if (floorTemp["isRank"] != null)
                    this.floor.isRank = ObjectParser.IntParse(floorTemp["isRank"]) == 1;

                if (floorTemp["script"] != null)
                    this.floor.script = (string)floorTemp["script"];

                // Example: "a|b|c#d|e|f" gives two waves, ["a","b","c"] and ["d","e","f"].
                if (floorTemp["wavePositionList"] != null)
                {
                    var wavePositionList = ((string)floorTemp["wavePositionList"]).Split('#');
                    this.floor.wavePositionList = new string[wavePositionList.Length][];

                    wavePositionList.ForEach((str,i) => {
                        var strSplit = str.Split('|');
                        this.floor.wavePositionList[i] = new string[strSplit.Length];
                        for (int j = 0; j < strSplit.Length; j++)
                        {
                            this.floor.wavePositionList[i][j] = strSplit[j];
                        }
                    });
                }

                if (floorTemp["bgmName"] != null)
                    this.floor.bgmName = (string)floorTemp["bgmName"];

                if (floorTemp["brickType"] != null)
                    this.floor.brickType = ObjectParser.IntParse(floorTemp["brickType"]);

                if (floorTemp["bossBgmName"] != null)
                    this.floor.bossBgmName = (string)floorTemp["bossBgmName"];
                
                if (floorTemp["floorHash"] != null)
                    this.floor.floorHash = (string)floorTemp["floorHash"];
            }

            // helper is created even when absent, so it is non-null below and its monsterId feeds
            // the delta check as it stands.
            this.helper = new Card();
            if (data["data"] != null && data["data"]["helper"] != null)
            {
                var helperStrSpilt = ((string)data["data"]["helper"]).Split('|');

                // Fewer than six parts leave the helper at its defaults; six to eight parts fill
                // the base fields, and nine or more also the three AP values.
                if (helperStrSpilt.Length >= 6)
                {
                    #region Old Case
                    this.helper.cardId = ObjectParser.IntParse(helperStrSpilt[0] ?? string.Empty);
                    this.helper.monsterId = ObjectParser.IntParse(helperStrSpilt[1] ?? string.Empty);
                    this.helper.exp = ObjectParser.IntParse(helperStrSpilt[2] ?? string.Empty);
                    this.helper.level = ObjectParser.IntParse(helperStrSpilt[3] ?? string.Empty);// card level
                    this.helper.skillLevel = ObjectParser.IntParse(helperStrSpilt[4] ?? string.Empty);// skill level
                    this.helper.created = ObjectParser.IntParse(helperStrSpilt[5] ?? string.Empty);// create time
                    #endregion

                    if(helperStrSpilt.Length >= 9)
                    {
                        this.helper.atkAP = ObjectParser.IntParse(helperStrSpilt[6] ?? string.Empty);
                        this.helper.hpAP = ObjectParser.IntParse(helperStrSpilt[7] ?? string.Empty);
                        this.helper.recAP = ObjectParser.IntParse(helperStrSpilt[8] ?? string.Empty);
                    }
                }
            }

            // Each "type|value" entry needs two parts or stays at defaults; a missing or empty
            // list gives an empty array.
            if (data["data"] != null && data["data"]["floorLimit"] != null && data["data"]["floorLimit"].Count > 0)
            {
                this.floorLimit = new FloorLimit[data["data"]["floorLimit"].Count];

                for (int i = 0; i < this.floorLimit.Length; i++)
                {
                    this.floorLimit[i] = new FloorLimit();
                    string[] strFloorLimitSplit = ((string)data["data"]["floorLimit"][i]).Split('|');

                    if (strFloorLimitSplit.Length >= 2)
                    {
                        this.floorLimit[i].type = ObjectParser.IntParse(strFloorLimitSplit[0]);
                        this.floorLimit[i].value = ObjectParser.IntParse(strFloorLimitSplit[1]);
                    }
                }
            }
            else
            {
                this.floorLimit = new FloorLimit[0];
            }

			// Each entry's '|' parts become one int row, so "1|2|3" gives [1, 2, 3].
			if (data ["data"] != null && data ["data"] ["enemyPool"]!=null) {
				var enemyPoolLit = data["data"]["enemyPool"];
				if(enemyPoolLit.Count>0){
					this.enemyPool = new int[enemyPoolLit.Count][];
					for (int i = 0; i < enemyPoolLit.Count; i++) {
						var strSplit = ((string)enemyPoolLit [i]).Split ('|');
						enemyPool[i] = new int[strSplit.Length];
						for (int j = 0; j < enemyPool[i].Length; j++) {
							enemyPool [i] [j] = ObjectParser.IntParse (strSplit [j]);
						} 
					}
				}
			}

            if (data["data"] != null && data["data"]["enemy"] != null)
            {
                var enemyLit = data["data"]["enemy"];
                this.enemies = new FloorEnterReturnDataEnemy[enemyLit.Count];
                for (int i = 0; i < this.enemies.Length; i++)
                {
                    this.enemies[i] = new FloorEnterReturnDataEnemy();
                    string[] enemySpilt = ((string)enemyLit[i]).Split('|');

                    // Rows with fewer than 29 parts stay all default. Positions 9 to 11 and 17 to
                    // 22 are not read.
                    if (enemySpilt.Length >= 29)
                    {
                        this.enemies[i].id = ObjectParser.IntParse(enemySpilt[0]);
                        this.enemies[i].enemyId = ObjectParser.IntParse(enemySpilt[1]);
                        this.enemies[i].monsterId = ObjectParser.IntParse(enemySpilt[2]);
                        this.enemies[i].name = enemySpilt[3];
                        this.enemies[i].level = ObjectParser.IntParse(enemySpilt[4]);
                        this.enemies[i].sequence = ObjectParser.IntParse(enemySpilt[5]);
                        this.enemies[i].isFly = ObjectParser.IntParse(enemySpilt[6]) == 1;
                        this.enemies[i].attribute = (AttributeType)ObjectParser.IntParse(enemySpilt[7]);
                        this.enemies[i].race = (RacialType)ObjectParser.IntParse(enemySpilt[8]);
                        this.enemies[i].hp = ObjectParser.IntParse(enemySpilt[12]);
                        this.enemies[i].att = ObjectParser.IntParse(enemySpilt[13]);
                        this.enemies[i].def = ObjectParser.IntParse(enemySpilt[14]);
                        this.enemies[i].ncd = ObjectParser.IntParse(enemySpilt[15]);
                        this.enemies[i].icd = ObjectParser.IntParse(enemySpilt[16]);
						this.enemies[i].positionIndex = ObjectParser.IntParse(enemySpilt[23]);
						this.enemies[i].subIndex = ObjectParser.IntParse(enemySpilt[24])==0? -1 : 0;
						this.enemies[i].characteristic= ObjectParser.IntParse(enemySpilt[25]);
						this.enemies[i].powerEffId= ObjectParser.IntParse(enemySpilt[26]);
						this.enemies[i].size= ObjectParser.IntParse(enemySpilt[27]);
						this.enemies[i].isBoss= ObjectParser.IntParse(enemySpilt[28]) == 1;
                    }
                }
            }
            else
            {
                this.enemies = new FloorEnterReturnDataEnemy[0];
            }

            // Each wave is an array of objects with enemyDataId, positionIndex and an optional
            // drop object.
            if (data["data"] != null && data["data"]["waveList"] != null)
            {
                var wavesLit = data["data"]["waveList"];
                this.waves = new FloorEnterReturnDataWave[wavesLit.Count];
                for (int i = 0; i < this.waves.Length; i++)
                {
                    this.waves[i] = new FloorEnterReturnDataWave();
                    this.waves[i].enemies = new FloorEnterReturnDataWaveEnemy[wavesLit[i].Count];
                    for (int j = 0; j < wavesLit[i].Count; j++)
                    {

                        this.waves[i].enemies[j] = new FloorEnterReturnDataWaveEnemy();
                        this.waves[i].enemies[j].enemyId = ObjectParser.IntParse(wavesLit[i][j]["enemyDataId"]);
                        this.waves[i].enemies[j].pos = ObjectParser.IntParse(wavesLit[i][j]["positionIndex"]);

                        if (wavesLit[i][j]["drop"] != null && wavesLit[i][j]["drop"].Count > 0)
                        {
                            string dropType = (string)wavesLit[i][j]["drop"]["type"];

                            // Known drop types set dropType, and "money" carries no id. Any other
                            // type string leaves the drop fields at their defaults.
                            switch (dropType)
                            {
                                case "money":
                                    this.waves[i].enemies[j].dropType = LootType.Coin;
                                    this.waves[i].enemies[j].dropQantity = ObjectParser.IntParse(wavesLit[i][j]["drop"]["qty"]);
                                    break;
                                case "card":
                                    this.waves[i].enemies[j].dropType = LootType.Card;
                                    this.waves[i].enemies[j].dropId = ObjectParser.IntParse(wavesLit[i][j]["drop"]["id"]);
                                    this.waves[i].enemies[j].dropQantity = ObjectParser.IntParse(wavesLit[i][j]["drop"]["qty"]);
                                    break;
                                case "item":
                                    this.waves[i].enemies[j].dropType = LootType.Item;
                                    this.waves[i].enemies[j].dropId = ObjectParser.IntParse(wavesLit[i][j]["drop"]["id"]);
                                    this.waves[i].enemies[j].dropQantity = ObjectParser.IntParse(wavesLit[i][j]["drop"]["qty"]);
                                    break;
                            }
                        }

                        // Looks up the enemy whose id equals enemyDataId; if several match, the
                        // last one wins, and if none does, enemy stays default.
                        for (int k = 0; k < enemies.Length; k++)
                        {
                            if (enemies[k].id == this.waves[i].enemies[j].enemyId)
                            {
                                this.waves[i].enemies[j].enemy = enemies[k];
                            }
                        }
                    }
                    // Sorts each wave's enemies by pos ascending, so the array no longer follows
                    // the server's order.
                    Array.Sort(waves[i].enemies, (enemy1, enemy2) => enemy1.pos.CompareTo(enemy2.pos));
                    // Needs floor.wavePositionList to have, for every wave, a row with at least
                    // three parts.
                    waves[i].prevStagePosition = floor.wavePositionList[i][1];
                    waves[i].stagePosition = floor.wavePositionList[i][0];
                    waves[i].nextStagePosition = floor.wavePositionList[i][2];

                }
            }
            else
            {
                this.waves = new FloorEnterReturnDataWave[0];
            }

            List<int> monsterIds = new List<int>();
            // helper is non-null here, so its monsterId is added even when 0; MonsterDeltaCheck
            // drops ids of 0 and below.
            if (helper != null)
                monsterIds.Add(helper.monsterId);
            if (enemies != null)
            {
                enemies.ForEach(enemy =>
                {
                    if (monsterIds.IndexOf(enemy.monsterId) == -1)
                        monsterIds.Add(enemy.monsterId);
                });
            }

            MonsterDeltaCheck(monsterIds.ToArray());
        }

    }

    /// <summary>
    /// Floor end result: gains, new cards, event and wave scores, rank figures, loot items and the
    /// resulting collection changes.
    /// </summary>
    public class FloorEndReturnData : BaseData
    {
        public UserDataExtend user;
        public bool isLvUp;
        public bool isStageClear;
        public int gainSoul;
        public int gainDiamonds;
        public int gainCoin;
        public int gainExp;
        public int gainFdPt;
        public Card[] cards;
        public int[] cardIds;
        public int eventScore;
        public int totalEventScore;
        public int bossScore;
        public int completedScore;
        public int endWave;
        public int waveScore;
        public int[] lvUpCardId;
        public int expAmount;
        public RankData rankData;
        public LootItem[] lootItem;

        #region Struct
        public struct LootItem
        {
            public int itemId;
            public int amount;
        }
        public struct RankData
        {
            public string avgMaxComboChain;
            public string avgCombo;
            public int turn;
            public int maxDmg;
            public int totalDmg;
            public int timeUsed;
            public int maxCombo;
            public int maxComboChain;
            public int cbScore;
            public int ccScore;
            public int turnScore;
            public int timeScore;
            public int maxDmgScore;
            public int score;
            public string rank;
        }
        #endregion Struct

        /// <summary>
        /// isLvUp and isStageClear must be booleans and cardList must exist, while the score fields
        /// default to 0 when absent.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            this.isLvUp = (bool)data["data"]["isLvUp"];
            this.isStageClear = (bool)data["data"]["isStageClear"];
            this.gainDiamonds = ObjectParser.IntParse(data["data"]["gainDiamonds"]);
            this.gainCoin = ObjectParser.IntParse(data["data"]["gainCoin"]);
            this.gainExp = ObjectParser.IntParse(data["data"]["gainExp"]);
            this.gainFdPt = ObjectParser.IntParse(data["data"]["gainFdPt"]);

            // Sized here but filled only after rankData is read.
            this.cards = new Card[data["data"]["cardList"].Count];

            eventScore = (data ["data"] ["eventScore"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["eventScore"]);
            totalEventScore = (data ["data"] ["totalEventScore"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["totalEventScore"]);
            bossScore = (data ["data"] ["bossScore"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["bossScore"]);
            completedScore = (data ["data"] ["completedScore"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["completedScore"]);
            endWave = (data ["data"] ["endWave"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["endWave"]);
            waveScore = (data ["data"] ["waveScore"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["waveScore"]);

            expAmount = (data ["data"] ["cardLevelUpExp"] == null) ? 0 : ObjectParser.IntParse (data ["data"] ["cardLevelUpExp"]);
            if(data ["data"] ["levelUpCard"] != null) {
                this.lvUpCardId = ObjectParser.ArrayParseInt (data ["data"] ["levelUpCard"]);
            }

            // rankData is read only when the object has members. Keys map to fields under other
            // names, for example avgCC to avgMaxComboChain, CScore to cbScore and opsTimeScore to
            // timeScore.
            if (data["data"]["rankData"] != null && data["data"]["rankData"].Count > 0)
            {
                this.rankData = new RankData();
                this.rankData.avgMaxComboChain = (string)data["data"]["rankData"]["avgCC"];
                this.rankData.avgCombo = (string)data["data"]["rankData"]["avgCB"];
                this.rankData.turn = ObjectParser.IntParse(data["data"]["rankData"]["turn"]);
                this.rankData.maxDmg = ObjectParser.IntParse(data["data"]["rankData"]["maxDmg"]);
                this.rankData.totalDmg = ObjectParser.IntParse(data["data"]["rankData"]["totalDmg"]);
                this.rankData.timeUsed = ObjectParser.IntParse(data["data"]["rankData"]["time_used"]);
                this.rankData.maxCombo = ObjectParser.IntParse(data["data"]["rankData"]["maxCombo"]);
                this.rankData.maxComboChain = ObjectParser.IntParse(data["data"]["rankData"]["maxComboChain"]);
                this.rankData.cbScore = ObjectParser.IntParse(data["data"]["rankData"]["CScore"]);
                this.rankData.ccScore = ObjectParser.IntParse(data["data"]["rankData"]["CCScore"]);
                this.rankData.turnScore = ObjectParser.IntParse(data["data"]["rankData"]["turnScore"]);
                this.rankData.timeScore = ObjectParser.IntParse(data["data"]["rankData"]["opsTimeScore"]);
                this.rankData.maxDmgScore = ObjectParser.IntParse(data["data"]["rankData"]["maxDmgScore"]);
                this.rankData.score = ObjectParser.IntParse(data["data"]["rankData"]["score"]);
                this.rankData.rank = (string)data["data"]["rankData"]["rank"];
            }

            for (int i = 0; i < this.cards.Length; i++)
            {
                this.cards[i] = new Card();
                this.cards[i].ParseJSON(data["data"]["cardList"][i]);
            }

            // cardIds is read on its own and not paired with cards here.
            this.cardIds = ObjectParser.ArrayParseInt(data["data"]["cardIds"]);

            var monsterIds = new List<int>();
            if (cards.Length > 0)
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    if (monsterIds.IndexOf(cards[i].monsterId) == -1)
                        monsterIds.Add(cards[i].monsterId);
                }
            }

            MonsterDeltaCheck(monsterIds.ToArray());

            // Each "itemId|amount" string becomes one LootItem, so "7|3" gives item 7 with amount
            // 3.
            if (data["data"]["items"] != null)
            {
                this.lootItem = new LootItem[data["data"]["items"].Count];
                for (int i = 0; i < this.lootItem.Length; i++)
                {
                    string[] itemId = ((string)data["data"]["items"][i]).Split('|');

                    this.lootItem[i] = new LootItem();
                    this.lootItem[i].itemId = ObjectParser.IntParse(itemId[0]);
                    this.lootItem[i].amount = ObjectParser.IntParse(itemId[1]);
                }
            }

            List<int> notCollected = new List<int>();
            List<int> notCollectedResult = new List<int>();
            List<int> notCollectBefore = new List<int>();
            // Same comparison as in DrawCardData: ids now collected but absent before end up in
            // notCollectedMonsterIds. Here "userData" must exist, and the field is set even when
            // the list is missing, in which case it becomes empty.
            notCollectBefore = YPData.userData.collectedMonsterIds;
            if (data["userData"]["collectedMonsterIds"] != null)
            {
                notCollected = ObjectParser.ArrayParseInt(data["userData"]["collectedMonsterIds"]).ToList ();
                for (int i = 0; i < notCollected.Count; i++)
                {
                    if (!notCollectBefore.Contains(notCollected[i]))
                    {
                        notCollectedResult.Add(notCollected[i]);
                    }
                }
            }
            YPData.userData.notCollectedMonsterIds = notCollectedResult;
        }

    }

    public class LeaderBoardData : BaseData
    {

        public UserDataExtend user;
        public floorTopUserData[] topUsers;
        public floorTopUserData selfRecord;
        public long nextUpdateTime;

        /// <summary>
        /// topUsers and selfRecord are optional strings handed to
        /// floorTopUserData.ParseCustomArray; nextUpdateTime is read without a presence check.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            if (data["data"]["topUsers"] != null)
            {
                this.topUsers = new floorTopUserData[data["data"]["topUsers"].Count];
                for (int i = 0; i < data["data"]["topUsers"].Count; i++)
                {
                    this.topUsers[i] = new floorTopUserData();
                    this.topUsers[i].ParseCustomArray((string)data["data"]["topUsers"][i]);
                }
            }

            if (data["data"]["selfRecord"] != null)
            {
                this.selfRecord = new floorTopUserData();
                this.selfRecord.ParseCustomArray((string)data["data"]["selfRecord"]);
            }

            this.nextUpdateTime = ObjectParser.LongParse(data["data"]["nextUpdateTime"]);
        }
    }

    public class CardMergeData : BaseData
    {
        public UserDataExtend user;
        public int coinUsed;
        public UpgradeResultType mergeResult;
        public Card resultCard;


        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            this.coinUsed = ObjectParser.IntParse(data["data"]["coin"]);

            // Bonus 1, 2 and 3 map to Normal, OneHaft and Double; any other value falls back to
            // Normal.
            switch (ObjectParser.IntParse(data["data"]["bonus"]))
            {
                case 1:
                    this.mergeResult = UpgradeResultType.Normal;
                    break;
                case 2:
                    this.mergeResult = UpgradeResultType.OneHaft;
                    break;
                case 3:
                    this.mergeResult = UpgradeResultType.Double;
                    break;
                default:
                    this.mergeResult = UpgradeResultType.Normal;
                    break;

            }

            this.resultCard = new Card();
            this.resultCard.ParseJSON(data["data"]["card"]);

            // Only the resulting card's monster id goes to the delta check.
            MonsterDeltaCheck(new int[]{resultCard.monsterId});
        }
    }

    public class CardEvolveData : BaseData
    {
        public UserDataExtend user;
        public Card[] resultCards;
        public List<int> notCollectCard = new List<int>();

        /// <summary>
        /// Same flow as DrawCardData, but "data.card" and "userData.collectedMonsterIds" are both
        /// required, and the delta check runs last.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            notCollectCard = YPData.userData.collectedMonsterIds;
            var notCollectAfter = new List<int>();
            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            var returnDate = data["data"];

            this.resultCards = new Card[returnDate["card"].Count];
            for (int i = 0; i < returnDate["card"].Count; i++)
            {
                this.resultCards[i] = new Card();
                this.resultCards[i].ParseJSON(returnDate["card"][i]);
            }

            var monsterIds = new List<int>();
            if (resultCards.Length > 0)
            {
                for (int i = 0; i < resultCards.Length; i++)
                {
                    monsterIds.Add(resultCards[i].monsterId);
                }
            }

            List<int> notCollected = new List<int>();

            notCollected = ObjectParser.ArrayParseInt(data["userData"]["collectedMonsterIds"]).ToList ();
            for (int i = 0; i < notCollected.Count; i++)
            {
                if (!notCollectCard.Contains(notCollected[i]))
                {
                    notCollectAfter.Add(notCollected[i]);
                }
            }

            YPData.userData.notCollectedMonsterIds = notCollectAfter;
            MonsterDeltaCheck(monsterIds.ToArray());
        }
    }

    public class CardAmplifyData : BaseData
    {
        public UserDataExtend user;
        public int coinUsed;
        public Card resultCard;

        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.user = new UserDataExtend();
            this.user.ParseJSON(data);

            // coinUsed comes from "data.coin".
            this.coinUsed = ObjectParser.IntParse(data["data"]["coin"]);

            this.resultCard = new Card();
            this.resultCard.ParseJSON(data["data"]["card"]);

            MonsterDeltaCheck(new int[]{resultCard.monsterId});
        }
    }

    /// <summary>
    /// Declares user but has no ParseJSON of its own, so a call reaches BaseData.ParseJSON and user
    /// stays null.
    /// </summary>
    public class CardSellData : BaseData
    {
        public UserDataExtend user;
    }

    public class CardChargeData : BaseData
    {
        public UserDataDetail user;
        public Card card;

        /// <summary>
        /// Reads only the card from "data.card" and runs the delta check on its monster id; the
        /// user field is not filled here.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.card = new Card();
            this.card.ParseJSON(data["data"]["card"]);

            MonsterDeltaCheck(new int[]{card.monsterId});
        }
}

    /// <summary>
    /// No members beyond BaseData; the envelope is all this response is read for.
    /// </summary>
    public class CardSetFavData : BaseData
    {
    }

    /// <summary>
    /// No members beyond BaseData; the envelope is all this response is read for.
    /// </summary>
    public class CardSetTopData : BaseData
    {
    }

    public class UserEmailData : BaseData
    {

        public UserDataDetail user;
        public string fbEmail;
        public void ParseJSON(JsonData data)
        {

            base.ParseJSON(data);

            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            // fbEmail is read only when "data" exists.
            if (data["data"] != null)
                this.fbEmail = (string)data["data"]["fbEmail"];

        }

    }

    public class SocialMailBoxData : BaseData
    {

        public UserDataDetail user;
        public MailData[] mails;
        public FriendData[] friends;

        /// <summary>
        /// "data.mailbox" is an object keyed by the other party's uid with '|'-joined values, and
        /// "data.friendList" is an array of friend strings; both must exist whenever "data" does.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            this.user = new UserDataDetail();
            this.user.ParseJSON(data["user"]);

            if (data["data"] != null)
            {
                var mailBox = data["data"]["mailbox"];
                this.mails = new MailData[mailBox.Count];
                for (int i = 0; i < mailBox.Count; i++)
                {
                    this.mails[i] = new MailData();
                    this.mails[i].opponentUid = mailBox.GetKey(i);
                    string[] mailInfo = ((string) mailBox[i]).Split('|');
                    // Keys starting with "system" are system mails, read as count, content, an
                    // unread third part, extra text and time; the detail text is content, a
                    // newline and part 3. Example key "system1" with "2|Hi||Body|1700" gives
                    // newCount 2, content "Hi", detail "Hi\nBody" and sendTime 1700.
                    if(this.mails[i].opponentUid.StartsWith("system"))
                    {
                        this.mails[i].isSystemMail = true;
                        if(mailInfo.Length > 0)
                            this.mails[i].newCount = ObjectParser.IntParse(mailInfo[0]);
                        else
                            this.mails[i].newCount = 0;
                        // Unlike newCount, content and part 3 are read without a length check, so
                        // system entries need at least four parts.
                        this.mails[i].content = mailInfo[1];
                        // A missing time falls back to ServerTime.getCurrentTimeStamp(0).
                        if(mailInfo.Length > 4)
                            this.mails[i].sendTime = ObjectParser.LongParse(mailInfo[4]);
                        else
                            this.mails[i].sendTime = ServerTime.getCurrentTimeStamp(0);

                        this.mails[i].contentData = new MailContentData();
                        this.mails[i].contentData.content = this.mails[i].content + "\n" + mailInfo[3];
                        this.mails[i].contentData.sendTime = this.mails[i].sendTime;
                    }
                    else
                    {
                        // User mails are "count|content|time"; an empty or missing content becomes
                        // ".", and a missing time falls back to the current server time.
                        this.mails[i].newCount = ObjectParser.IntParse(mailInfo[0]);
						if(mailInfo.Length > 1)
							this.mails[i].content = string.IsNullOrEmpty(mailInfo[1]) ? "." : mailInfo[1];
						else
							this.mails[i].content = ".";
						if(mailInfo.Length > 2)
                        this.mails[i].sendTime = ObjectParser.LongParse(mailInfo[2]);
						else
                        this.mails[i].sendTime = ServerTime.getCurrentTimeStamp(0);
                    }
                    
                }

                var friendList = data["data"]["friendList"];
                this.friends = new FriendData[friendList.Count];
                for (int i = 0; i < this.friends.Length; i++)
                {
                    this.friends[i] = new FriendData();
                    this.friends[i].ParseCustomArray((string)friendList[i]);
                }

                // Runs the delta check on every friend's helper monster id.
                List<int> monsterIds = new List<int>();
                friends.ForEach(friend => 
                {
                    monsterIds.Add(friend.helperCardObj.monsterId);
                });

                MonsterDeltaCheck(monsterIds.ToArray());
            }
        }

    }

    public class SocialMailContentData : BaseData
    {

        public UserDataDetail user;
        public MailContentData[] mails;

        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            // user is optional and stays null when absent.
            if (data["user"] != null)
            {
                this.user = new UserDataDetail();
                this.user.ParseJSON(data["user"]);
            }

            if (data["data"] != null)
            {
                data = data["data"];

                this.mails = new MailContentData[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    this.mails[i] = new MailContentData();
                    // Each entry needs four '|' parts: content, senderUid, an unread third part,
                    // and the send time.
                    string[] mailContent = ((string)data[i]).Split('|');

                    this.mails[i].content = mailContent[0];
                    this.mails[i].senderUid = mailContent[1];
                    this.mails[i].sendTime = ObjectParser.LongParse(mailContent[3]);
                }
            }
        }
    }

    public class SocialMailSendMsgData : BaseData
    {
        /// <summary>
        /// Only the envelope is read.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);
        }
    }

    // ---------------------------------------------------------------------
    // Chat Bot
    // ---------------------------------------------------------------------
    public class ImageUploadData : BaseData
    {
        public string imageUrl;

        public void ParseJSON(JsonData data)
        {
            base.ParseJSON(data);

            // "data" holds the URL string itself.
            if (data["data"] != null)
                this.imageUrl = (string)data["data"];
        }
    }

    /// <summary>
    /// Holds the response and suggestion types shared by the chat classes below; ChatData itself
    /// has no ParseJSON, so its fields are not filled here.
    /// </summary>
    public class ChatData : BaseData
    {
        public class ChatDataImage
        {
            public string url;
            public int width;
            public int height;
        }

        public class ChatDataResponse
        {
            public string text;
            public ChatDataImage image;
            public string audio;
            public string link;

            /// <summary>
            /// text, audio and link are cast directly; image is built only when responseImage is an
            /// object, and then needs url, width and height.
            /// </summary>
            public void ParseJSON(JsonData data)
            {
                text = (string)data["responseText"];
                if (data["responseImage"] != null && data["responseImage"].IsObject)
                {
                    image = new ChatDataImage();
                    image.url = (string)data["responseImage"]["url"];
                    image.width = ObjectParser.IntParse(data["responseImage"]["width"]);
                    image.height = ObjectParser.IntParse(data["responseImage"]["height"]);
                }
                audio = (string)data["responseAudio"];
                link = (string)data["responseLink"];
            }
        }

        public class ChatDataSuggested
        {
            public struct Question
            {
                public string id;
                public string question;
            }

            public string sentence;
            public Question[] questions;
            /// <summary>
            /// Accepts either an object with an optional "sentence" and a "response" array, or that
            /// array itself; each element supplies id and question strings.
            /// </summary>
            public void ParseJSON(JsonData data)
            {
                JsonData array = null;
                if (!data.IsArray)
                {
                    if (data["sentence"] != null)
                    {
                        sentence = (string)data["sentence"];
                    }
                    array = data["response"];
                }
                else
                {
                    array = data;
                }

                questions = new Question[array.Count];
                for (int i = 0; i < questions.Length; i++)
                {
                    // Question is a struct, so the array elements already exist and are filled in
                    // place.
                    questions[i].id = (string)array[i]["id"];
                    questions[i].question = (string)array[i]["question"];
                }
            }
        }

        public int responsCode;
        public ChatDataResponse[] response;
        public ChatDataSuggested suggested;
    }

    /// <summary>
    /// Does not call BaseData.ParseJSON, so errorCode keeps its OK default and no envelope fields
    /// are read; the same holds for the chat classes that follow.
    /// </summary>
    public class ChatSuggestData : BaseData
    {
        public ChatData.ChatDataSuggested suggested;

        public void ParseJSON(JsonData data)
        {
            suggested = new ChatData.ChatDataSuggested();
            suggested.ParseJSON(data);
        }
    }

    public class ChatAnswerData : BaseData
    {
        public ChatData.ChatDataResponse[] responses;
        public ChatData.ChatDataSuggested suggested;

        public void ParseJSON(JsonData data)
        {
            // A single response object is wrapped in a one-element array, so callers get an array
            // either way; without "response", responses stays null.
            if (data["response"] != null)
            {
                if (data["response"].IsArray)
                {
                    responses = new ChatData.ChatDataResponse[data["response"].Count];
                    for (int i = 0; i < responses.Length; i++)
                    {
                        responses[i] = new ChatData.ChatDataResponse();
                        responses[i].ParseJSON(data["response"][i]);
                    }
                }
                else
                {
                    responses = new ChatData.ChatDataResponse[1];
                    responses[0] = new ChatData.ChatDataResponse();
                    responses[0].ParseJSON(data["response"]);
                }
            }

            // suggested is built only when the key is present.
            if (data["suggested"] != null)
            {
                suggested = new ChatData.ChatDataSuggested();
                suggested.ParseJSON(data["suggested"]);
            }
        }

    }

    public class ChatGreetingData : BaseData
    {
        public string response;

        public void ParseJSON(JsonData data)
        {
            response = (string)data["response"];
        }
    }

    public class ChatUpdateData : BaseData
    {
        public ChatData.ChatDataResponse[] responses;

        public void ParseJSON(JsonData data)
        {
            // Requires "response" to be an array.
            responses = new ChatData.ChatDataResponse[data["response"].Count];
            for (int i = 0; i < responses.Length; i++)
            {
                responses[i] = new ChatData.ChatDataResponse();
                responses[i].ParseJSON(data["response"][i]);
            }
        }
    }

    public class ChatMonsterData : BaseData
    {
        public ChatData.ChatDataResponse response;

        public void ParseJSON(JsonData data)
        {
            response = new ChatData.ChatDataResponse();
            // "response" must be one object, passed whole to ChatDataResponse.ParseJSON.
            response.ParseJSON(data["response"]);
        }
    }

    public class ChatMonsterSuggestedData : BaseData
    {
        public string[] response;

        public void ParseJSON(JsonData data)
        {
            response = new string[data["response"].Count];
            for (int i = 0; i < data["response"].Count; i++)
            {
                response[i] = (string)data["response"][i];
            }
        }
    }

    public class ChatCustomData : BaseData
    {
        public string[] tag;
        public string[] answer;
        /// <summary>
        /// Both "tag" and "answer" must be arrays of strings; they are read independently and not
        /// checked to match in length.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            tag = new string[data["tag"].Count];
            for (int i = 0; i < data["tag"].Count; i++)
            {
                tag[i] = (string)data["tag"][i];
            }

            answer = new string[data["answer"].Count];
            for (int i = 0; i < data["answer"].Count; i++)
            {
                answer[i] = (string)data["answer"][i];
            }
        }

    }

    public class GuidanceDailyUpdateData : BaseData
    {
        public string responseText;
        public string responseImage;
        public string responseAudio;
        public int hasEvent;
        public AudioMotion[] audio;

        public class AudioMotion
        {
            public int second;
            public int facialExpression;
            public int bodyMotion;
        }

        /// <summary>
        /// With "data" present, it is one string "text|image|audio|motions|hasEvent", where motions
        /// are '#'-joined "second$face@body" items; motions "3$1@2#5$0@4" give (3, 1, 2) and (5, 0,
        /// 4). Any exception while splitting or parsing resets all five fields, so a partly read
        /// payload is not kept.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            if (data["data"] != null)
            {
                base.ParseJSON(data);
                try
                {
                    string allData = (string)data["data"];
                    string[] splitData = allData.Split('|');

                    responseText = splitData[0];
                    responseImage = splitData[1];
                    responseAudio = splitData[2];
                    var audioMotionStr = splitData[3].Split('#');
                    hasEvent = ObjectParser.IntParse(splitData[4]);

                    audio = new AudioMotion[audioMotionStr.Length];
                    for (int i = 0; i < audioMotionStr.Length; i++)
                    {
                        string[] audioStr = audioMotionStr[i].Split('$');
                        audio[i] = new AudioMotion();
                        // second uses int.Parse, so a non-numeric value raises and lands in the
                        // catch below.
                        audio[i].second = int.Parse(audioStr[0]);

                        string[] motionStr = audioStr[1].Split('@');
                        audio[i].facialExpression = ObjectParser.IntParse(motionStr[0]);
                        audio[i].bodyMotion = ObjectParser.IntParse(motionStr[1]);
                    }
                }
                catch (Exception)
                {
                    responseText = null;
                    responseImage = null;
                    responseAudio = null;
                    hasEvent = 0;
                    audio = null;
                }
            }
            else
            {
                // Without "data", the envelope is still read and the payload fields are cleared.
                base.ParseJSON(data);
                responseText = null;
                responseImage = null;
                responseAudio = null;
                hasEvent = 0;
                audio = null;
            }
        }
    }

    #region CaptchaClass
    public class CaptchaData : BaseData
    {
        public int id;
        public string question;
        public string[] ansList;
        public bool result;
        public int delay;

        /// <summary>
        /// When "data" is missing nothing is read, not even the envelope, so errorCode and the
        /// other fields keep their current values.
        /// </summary>
        public void ParseJSON(JsonData data)
        {
            if (data["data"] != null)
            {
                base.ParseJSON(data);
                if (data["data"]["id"] != null)
                {
                    id = ObjectParser.IntParse(data["data"]["id"]);
                }
                if (data["data"]["question"] != null)
                {
                    question = (string)data["data"]["question"];
                }
                if (data["data"]["ansList"] != null)
                {
                    // Answers are parsed as integers and stored as their decimal text.
                    ansList = new string[data["data"]["ansList"].Count];
                    var ans = ObjectParser.ArrayParseInt(data["data"]["ansList"]);
                    for (int i = 0; i < data["data"]["ansList"].Count; i++)
                    {
                        ansList[i] = ans[i].ToString();
                    }
                }
                if (data["data"]["result"] != null)
                {
                    // result may be a boolean or a numeric string, where "1" means true.
                    if (data["data"]["result"].IsBoolean)
                    {
                        result = (bool)data["data"]["result"];
                    }
                    else
                    {
                        result = int.Parse((string)data["data"]["result"]) == 1;
                    }

                }
                if (data["data"]["delay"] != null)
                {
                    delay = ObjectParser.IntParse(data["data"]["delay"]);
                }
            }
        }
    }
    #endregion
}
