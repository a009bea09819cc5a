/*
 * Detects tampering with an MxByte4 array given by Set. StartCheck saves each element's int and
 * writes consecutive counter values into the elements. EndCheck reads them back expecting the same
 * sequence. It flags cheating on any mismatch or a missing StartCheck, then restores the saved
 * ints.
 */
using UnityEngine;
using System.Security.Cryptography;

using MH;

public class MxByte4Check
{
    protected MxByte4[] arr;
    protected int[] tmp;

    protected bool haveStartedCheck; // StartCheck()が呼ばれていないとcheat判定になる

    public MxByte4Check()
    {
    }

    public void StartCheck(ref int checkValueCounter) // checkValueCounター引数で受け取って使います。
    {
        haveStartedCheck = true;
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
            // EndCheck must receive the counter value StartCheck started from: with 10 and three
            // elements, StartCheck writes 10, 11, 12 and only 10 passed here matches.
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

    public void Set(MxByte4[] arrayToBeCheck)
    {
        arr = arrayToBeCheck;
    }
}
