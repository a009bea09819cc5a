/*
 * Keeps reusable instances of one prefab under an inactive Folder child. Start finds or creates
 * Folder and a Destroy child and prefills the pool across frames; Pop hands out an idle child or a
 * fresh instance, and Push returns one. Idle objects are counted as Folder's children. Once that
 * count reaches maxKeep, returned objects are destroyed either at once or in batches by coDestroy.
 * A lock guards the instance counter and the destroy stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {
	public GameObject prefab;
	public Transform folder;
	public Transform trash;
	public uint counter = 0;
	public int initNumber = 10;
	public bool couldInstantiate = true;

	private bool _Init = false;
	public float initDelay;
	public int initPerFrame;
	public GameObject initNotifyTarget;
	public string initNotifyMethod = string.Empty;
	public string getBoardcast = string.Empty;

	public int maxKeep = 20;
	public string returnBoardcast = string.Empty;
	public bool destroyQueue = true;
	public int destroyPerFrame;
	public float destroyWait = 1.0f;
	public bool destroying = false;
	private readonly System.Object _Locker = new System.Object();
	public Stack<GameObject> listDestroy = new Stack<GameObject>();

	/// <summary>
	/// Idle objects are exactly Folder's children, so Count is 0 until Start has a Folder.
	/// </summary>
	public int Count
	{
		get { return folder != null ? folder.childCount : 0; }
	}
	public bool Avail
	{
		get { return Count > 0; }
	}

	// Use this for initialization
	IEnumerator Start () {
		couldInstantiate = prefab != null;
		
		if (initDelay.CompareTo(0f) > 0)
		{
			yield return new WaitForSeconds(initDelay);
		}
		
		if (folder == null)
			folder = ExtendTransform.PathChild(this.transform, "Folder");
		if (folder == null)
		{
			GameObject fold = new GameObject("Folder");
			// The folders are inactive, so anything parented under them stays inactive in the
			// hierarchy until Pop moves it out.
			fold.SetActive(false);
			folder = fold.transform;
			folder.SetParent(this.transform);
			folder.localPosition = Vector3.zero;
			folder.localRotation = Quaternion.identity;
			folder.localScale = Vector3.one;
		}
		if (trash == null)
			trash = ExtendTransform.PathChild(this.transform, "Destroy");
		if (trash == null)
		{
			GameObject fold = new GameObject("Destroy");
			fold.SetActive(false);
			trash = fold.transform;
			trash.SetParent(this.transform);
			trash.localPosition = Vector3.zero;
			trash.localRotation = Quaternion.identity;
			trash.localScale = Vector3.one;
		}
		
		//init
		if (couldInstantiate && initNumber > 0)
		{
			// Prefill is spread over frames: initNumber 10 with initPerFrame 3 creates 3, 3, 3 and
			// 1 over four frames. A non-positive initPerFrame creates them all in one frame.
			int created = 0;
			int per = initPerFrame;
			if (per <= 0)
				per = initNumber;
			
			while (created < initNumber)
			{
				int remain = initNumber - created;
				int make = Mathf.Min(per, remain);
				for (int i = 0; i < make; i++)
				{
					GetNew();
				}
				created += make;
				yield return 0;
			}
		}
		_Init = true;
	}

	[ContextMenu("GetNew")]
	protected internal GameObject GetNew()
	{
		GameObject newbie = null;
		lock (_Locker)
		{
			if (prefab != null)
			{
				newbie = Instantiate(prefab) as GameObject;
				newbie.name = prefab.name + "_" + counter;
				
				newbie.transform.SetParent(folder);
				newbie.transform.localPosition = prefab.transform.localPosition;
				newbie.transform.localRotation = prefab.transform.localRotation;
				newbie.transform.localScale = prefab.transform.localScale;

				counter++;
			}
		}

		// initNotifyTarget hears only about objects created before prefill has finished.
		if (newbie != null && !_Init && initNotifyTarget != null && !string.IsNullOrEmpty(initNotifyMethod))
		{
			initNotifyTarget.SendMessage(initNotifyMethod, newbie, SendMessageOptions.DontRequireReceiver);
		}
		
		return newbie;
	}


	public GameObject Pop(GameObject parent)
	{
		GameObject use = null;
		lock (_Locker)
		{
			if (Avail)
			{
				//use the object
				Transform onbie = folder.GetChild(0);
				use = onbie.gameObject;
			}
			else
			{
				//create one
				use = GetNew();
			}
		}
		
		if (use != null)
		{
			// With worldPositionStays false the object keeps its local transform under the new
			// parent.
			use.transform.SetParent(parent.transform, false);

			if (!string.IsNullOrEmpty(getBoardcast))
				use.BroadcastMessage(getBoardcast);
		}

		return use;
	}

	public void Push(GameObject go)
	{
		if (go == null) return;
		// With destroyQueue on, surplus objects wait under the inactive Destroy folder. The batch
		// coroutine starts only when this object has no EasyCoroutine component.
		if (Count >= maxKeep)
		{
			if (destroyQueue)
			{
				go.transform.SetParent(trash);
				lock (_Locker)
				{
					listDestroy.Push(go);
				}
				
				if (this.GetComponent<EasyCoroutine>() == null)
				{
					ExtendMonoBehaviour.SaftyCoroutine(this, coDestroy());
				}
			}
			else
			{
				Destroy(go);
			}
		}
		else
		{
			go.transform.SetParent(folder);
		}
	}

	public IEnumerator coDestroy()
	{
		destroying = true;
		while (destroying) //check for exit
		{
			//wait frequency
			if (destroyWait.CompareTo(0f) > 0)
			{
				yield return new WaitForSeconds(destroyWait);
			}

			// The stack is swapped for an empty one under the lock, so Push can keep queueing
			// during this batch. A positive destroyPerFrame limits deletions per frame; at 5 per
			// frame, 12 objects take three frames.
			Stack<GameObject> tmp = null;
			lock (_Locker)
			{
				tmp = listDestroy;
				listDestroy = new Stack<GameObject>();
			}
			
			//destroy now
			if (destroyPerFrame <= 0)
			{
				while (tmp.Count > 0)
				{
					Destroy(tmp.Pop());
				}
			}
			else
			{
				while (tmp.Count > 0)
				{
					int dest = Mathf.Min(destroyPerFrame, tmp.Count);
					for (int i = 0; i < dest; i++)
					{
						Destroy(tmp.Pop());
					}
					
					yield return 0;
				}
			}

			//check for next empty
			lock (_Locker)
			{
				// The loop ends only when nothing was queued during the batch.
				destroying = listDestroy.Count > 0;
			}
		}
	}
}
