/*
 * Wraps typed arrays in MxByte4 elements, reading and writing each value through getInt/setInt or
 * getFloat/setFloat. The abstract base owns the element array, its Length and the
 * StartCheck/EndCheck pair. The int, float and bool subclasses convert values on the way in and
 * out. StartCheck saves the real values in tmp and fills the elements with consecutive counter
 * values. EndCheck confirms that sequence, raises haveCheating on any difference or when no
 * StartCheck preceded it, and writes the saved values back.
 */
using UnityEngine;
using System.Security.Cryptography;

// とりあえず組んだチート防止用配列
using MH;

public abstract class protectedArray
{
    protected MxByte4[] arr; // 隠す値たち
    protected int[] tmp; // StartCheck()からEndCheck()の間、隠した値を保存しています。

    protected bool haveStartedCheck; // StartCheck()が呼ばれていないとcheat判定になる

    public int Length
    {
        get{ return arr.Length; }
    }

    public void StartCheck(ref int checkValueCounter) // checkValueCounター引数で受け取って使います。
    {
        haveStartedCheck = true;
        // Until EndCheck runs, indexers, GetArray and Sum return these counter values rather than
        // the stored data.
        tmp = new int[arr.Length];

        for(int i = 0; i < tmp.Length; i++)
        {
            tmp[i] = arr[i].getInt();
        }
        for(int i = 0; i < arr.Length; i++)
        {
            arr[i].setInt(checkValueCounter++);
        }
    }

    public void EndCheck(ref int checkValueCounter, ref bool haveCheating)
    {
        if( !haveStartedCheck )
        {
            haveCheating = true;
        }
        haveStartedCheck = false;

        for(int i = 0; i < arr.Length; i++)
        {
            int a = arr[i].getInt();
            // Counter values are consumed in element order, so the caller's counter advances by
            // Length on each call.
            if(a != checkValueCounter++) // ポインタがずれていないか
            {
                haveCheating = true;
            }
        }
        for(int i = 0; i < tmp.Length; i++)
        {
            arr[i].setInt(tmp[i]);
        }
        tmp = null;
    }

    /// <summary>
    /// Init replaces arr with fresh elements and discards earlier contents; every Set calls it, so
    /// Set resizes the array to the new input's length.
    /// </summary>
    protected void Init(int numOfItem)
    {
        arr = new MxByte4[numOfItem];
        for(int i = 0; i < numOfItem; i++)
        {
            arr[i] = new MxByte4();
        }
    }
}

public class protectedIntArray : protectedArray
{
    public protectedIntArray(int numOfItem = 0)
    {
        // The default of 0 gives an empty array, since Set still runs Init with length 0.
        Set(new int[numOfItem]);
    }
    public protectedIntArray(int[] val)
    {
        Set(val);
    }

    public void Set(int[] val)
    {
        Init(val.Length);
        for(int i = 0; i < val.Length; i++)
        {
            arr[i].setInt(val[i]);
        }
    }

    public void Reset()
    {
        for(int j = 0; j < arr.Length; j++)
        {
            arr[j].setInt(0);
        }
    }

    public void Add(int element)
    {
        MxByte4 newElement = new MxByte4();
        newElement.setInt(element);
        arr = ArrayLib.Add(arr, newElement);
    }
    public void Add(int[] elements)
    {
        MxByte4[] addArr = new MxByte4[elements.Length];
        for(int i = 0; i < addArr.Length; i++) {
            addArr[i] = new MxByte4();
            addArr[i].setInt(elements[i]);
        }
        arr = ArrayLib.Merge(arr, addArr);
    }

    public int this[int i] // インデクサー
    {
        get{ return arr[i].getInt(); }

        set{ arr[i].setInt(value); }
    }

    public int[] GetArray()
    {
        int[] r = new int[arr.Length];
        for(int i = 0; i < r.Length; i++)
        {
            r[i] = arr[i].getInt();
        }
        return r;
    }

    public int Sum()
    {
        int s = 0;
        for(int i = 0; i < arr.Length; i++)
        {
            // Addition follows C# int rules, so in the default unchecked context a total past
            // int.MaxValue wraps around.
            s += arr[i].getInt();
        }
        return s;
    }
}

public class protectedFloatArray : protectedArray
{
    public protectedFloatArray(int numOfItem)
    {
        Set(new float[numOfItem]);
    }

    public void Set(float[] val)
    {
        Init(val.Length);
        for(int i = 0; i < val.Length; i++)
        {
            arr[i].setFloat(val[i]);
        }
    }

    public float this[int i] // インデクサー
    {
        get
        {
            return arr[i].getFloat();
        }

        set{ arr[i].setFloat(value); }
    }

    public float[] GetArray()
    {
        float[] r = new float[arr.Length];
        for(int i = 0; i < r.Length; i++)
        {
            r[i] = arr[i].getFloat();
        }
        return r;
    }

    public float Sum()
    {
        float s = 0f;
        for(int i = 0; i < arr.Length; i++)
        {
            s += arr[i].getFloat();
        }
        return s;
    }
}
public class protectedBoolArray : protectedArray
{
    public protectedBoolArray(int numOfItem)
    {
        Init(numOfItem);
    }

    public void Set(bool[] val)
    {
        Init(val.Length);
        for(int i = 0; i < val.Length; i++)
        {
            MxByte4 curArr;
            curArr = arr[i];
            // Each bool is stored as 1 or 0 so that the indexer and GetArray can test against 1.
            curArr.setInt( val[i] ? 1 : 0 );
            arr[i] = curArr;
        }
    }

    public bool this[int i] // インデクサー
    {
        get
        {
            // Only a stored 1 reads as true; any other int, such as a counter value during a
            // check, reads as false.
            return arr[i].getInt() == 1;
        }

        set
        {
            arr[i].setInt( value ? 1 : 0 );
        }
    }

public bool[] GetArray()
{
    bool[] r = new bool[arr.Length];
    for(int i = 0; i < r.Length; i++)
    {
        r[i] = arr[i].getInt() == 1;
    }
    return r;
}
}
