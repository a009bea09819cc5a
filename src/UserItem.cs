/*
 * Represents one owned item: its count, count change, created, updated and expire stamps and
 * minimum quantity, on top of the base catalog item found by id. The status properties compare
 * those stamps against ServerTime on each read. UpdateData and Clone refresh or copy the stored
 * fields.
 */
using UnityEngine;

[System.Serializable]
public class UserItem : ExtendItemBase
{
	public int count;
	public int updateDiff;
	public int created;
	public int updated;
	public int expire;
	public int minQuantity;
	
	public string timeToExpire = string.Empty;
	private bool _isExp;
	public bool isSelected;

	public UserItem ()
	{
	}

	public UserItem(JSONData.UserItem json){
        Debug.Log("new UserItem: " + json.id + " " + json.count + " " + json.created);
        this.id = json.id;
		this.count = json.count;
		this.updateDiff = json.countDiff;
		this.created = json.created;
		this.updated = json.updated;
		this.expire = json.expire;
		this.minQuantity = json.minQuantity;
	}
	
	public int id{
		get{ return _id; }
		set{ _id = value; }
	}
	
	public bool isNew{
		// The setter discards its value, so isNew is always derived from created and the 1800
		// bound.
		get{ return ServerTime.getCurrentTimeStamp(-this.created) <= 1800L;}
		set{}
	}

	public bool isIncreaseUpdate{
		// True only when the count change is positive and the stamp offset by updated is at most
		// 600.
		get{ return (updateDiff > 0 && ServerTime.getCurrentTimeStamp(-this.updated) <= 600L); }
		set{}
	}

	public bool isExpired{
		get{
			// An expire of 0 is treated as never expiring.
			if(this.expire == 0){
				_isExp = false;
			}
			else{
				_isExp = (ServerTime.getCurrentTimeStamp(-this.expire) >= 0L);
			}

			return _isExp;
		}
	}
	
	public System.TimeSpan tsTimeToExpire{
		get{
			// Seconds from the current server stamp to expire, negative once that time has passed;
			// an expire 1000 seconds ahead gives 00:16:40.
			return System.TimeSpan.FromSeconds((double)(this.expire - ServerTime.getCurrentTimeStamp(0L)));
		}
    }
	
	public void UpdateData(JSONData.UserItem json){
		// A record for another id is ignored, so callers must match ids first.
		if(this.id != json.id) return;
		
		this.count = json.count;
        this.updateDiff = json.countDiff;
        this.created = json.created;
        this.updated = json.updated;
        this.expire = json.expire;
		this.minQuantity = json.minQuantity;
	}

	public UserItem Clone(){
        return new UserItem
        {
            id = id,
            count = count,
            updateDiff = updateDiff,
            created = created,
            updated = updated,
            expire = expire,
            minQuantity = minQuantity,
            isSelected = isSelected,
            timeToExpire = timeToExpire
        };
	}

    public static string ToSaveData(UserItem data)
    {
        return ObjectSerializer.SerializeObject(data);
    }

    public static UserItem LoadData(string data)
    {
        return ObjectSerializer.DeserializeObject<UserItem>(data);
    }
}
