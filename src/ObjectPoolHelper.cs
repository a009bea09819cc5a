/*
 * Menu-scene singleton that maps a pool index to one of six pool GameObjects and forwards to their
 * ObjectPool component: 0 normal option buttons, 1 card buttons, 2 floor options, 3 helper
 * options, 4 team mini icons, 5 light card buttons. GetObject pops and by default zeroes the local
 * position; ReturnObject by default zeroes it before pushing back.
 */
using UnityEngine;

public class ObjectPoolHelper : MenuSceneSingleton<ObjectPoolHelper>
{
    /// <summary>
    /// UIComponent equals 1, which both switches map to cardBtnPool.
    /// </summary>
    public static class PoolType { public const int UIComponent = 1; }
    public GameObject normalOptionBtnPool;
    public GameObject cardBtnPool;
    public GameObject floorOptionBtnPool;
    public GameObject helperOptionBtnPool;
    public GameObject teamMiniIconPool;
    public GameObject lightCardBtnPool;

    /// <summary>
    /// The first instance to wake is kept; later Awake calls leave it in place.
    /// </summary>
    void Awake()
    {
        if (MenuSceneSingleton<ObjectPoolHelper>._instance == null)
            MenuSceneSingleton<ObjectPoolHelper>._instance = this;
    }

    /// <summary>
    /// GameObject를 pool에서 꺼냅니다.
    /// </summary>
    public GameObject GetObject(int index, GameObject parent, bool isZeroPos = true)
    {
        ObjectPool objPoolModule = null;

        switch(index) 
        {
        case 0:
            objPoolModule = normalOptionBtnPool.GetComponent<ObjectPool>();
            break;

        case 1:
            objPoolModule = cardBtnPool.GetComponent<ObjectPool>();
            break;
        
        case 2:
            objPoolModule = floorOptionBtnPool.GetComponent<ObjectPool>();
            break;

        case 3:
            objPoolModule = helperOptionBtnPool.GetComponent<ObjectPool>();
            break;

        case 4:
            objPoolModule = teamMiniIconPool.GetComponent<ObjectPool>();
            break;

        case 5:
            objPoolModule = lightCardBtnPool.GetComponent<ObjectPool>();
            break;
        }

        // An index outside 0..5 selects no pool, so null is returned.
        GameObject retObject = null;

        if (objPoolModule != null) 
        {
            retObject = objPoolModule.Pop(parent);

            if (isZeroPos && retObject != null)
            {
                retObject.transform.localPosition = Vector3.zero;
            }
        }

        return retObject;
    }

    /// <summary>
    /// 오브젝트를 다시 Pool로 넣어 둡니다.
    /// </summary>
    public void ReturnObject(GameObject obj, int index, bool isZeroPos = true)
    {
        if(obj == null)
            return;

        ObjectPool objPoolModule = null;

        switch(index)
        {
            case 0:
                objPoolModule = normalOptionBtnPool.GetComponent<ObjectPool>();
            break;

            case 1:
                objPoolModule = cardBtnPool.GetComponent<ObjectPool>();
            break;
            
            case 2:
                objPoolModule = floorOptionBtnPool.GetComponent<ObjectPool>();
            break;

            case 3:
                objPoolModule = helperOptionBtnPool.GetComponent<ObjectPool>();
            break;

            case 4:
                objPoolModule = teamMiniIconPool.GetComponent<ObjectPool>();
            break;

            case 5:
                objPoolModule = lightCardBtnPool.GetComponent<ObjectPool>();
            break;
        }

        // Objects returned with an unknown index are destroyed instead of pooled.
        if (objPoolModule != null)
        {
            if (isZeroPos == true)
            {
                obj.transform.localPosition = Vector3.zero;
            }
            
            objPoolModule.Push(obj);
        }
        else
        {
            Destroy(obj);
        }
    }

    // the light card pool (5): the decompose dialog's LightCardButtons
    public GameObject GetObject(ObjectType type, GameObject parent, bool isZeroPos = true) { return GetObject(5, parent, isZeroPos); }
    /// <summary>
    /// As in the GetObject overload above, type is ignored and index 5 is used.
    /// </summary>
    public void ReturnObject(GameObject obj, ObjectType type, bool isZeroPos = true) { ReturnObject(obj, 5, isZeroPos); }
}
