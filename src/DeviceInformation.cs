/*
 * Computes a yes/no answer from a key string using nested loops whose bounds, offsets and branch
 * choices all come from the key's character codes. GetStatus starts GetStatusAsync on a shared
 * EmptyScript object. The iterator never yields a value, so Unity runs it to its end inside
 * StartCoroutine, and returnValue is already set when GetStatus returns it. The loops fire three
 * NativeEvent lists and, on certain remainders of finalIndex, add delegates bound to the
 * single-letter methods A to H. Those methods then change the shared int fields on each later
 * Invoke, and the result is a parity test on those fields.
 */
using System.Collections;

using UnityEngine;

using System.Collections.Generic;

public class EmptyScript : MonoBehaviour //MonoBehaviour for coroutines
{
}

public class DeviceInformation
{
    private static EmptyScript _go = null; //Single instance of EmptyScript

    private static EmptyScript go
    {//Property used to get an accessible reference to the game object with EmptyScript attached
        get
        {

            if (_go == null)
            {//Create object to keep track of coroutines
                _go = new GameObject().AddComponent<EmptyScript>();
            }

            return _go;
        }
    }

    /// <summary>
    /// Written only by GetStatusAsync; it stays false until that coroutine reaches one of its final
    /// assignments.
    /// </summary>
    public bool returnValue = false;

    /// <summary>
    /// All of these start at zero in a new instance, which matters: initCounter picks which key
    /// character is read next, and count, count2 and count3 cap how often the loops below can
    /// restart.
    /// </summary>
    public int iD, jD, kD, i, j, k;
    public int index1, index2, index3, finalIndex, finalIndexMask, finalIndexAddValue, initIndex, counter;
    public int randomValue1, randomValue2, randomValue3, initCounter, count, count2, count3;
    /// <summary>
    /// Each NativeEvent starts empty, so the first Invoke calls do nothing until GetStatusAsync
    /// adds delegates.
    /// </summary>
    public NativeEvent eventA = new NativeEvent(30); //Storing events
    public NativeEvent eventB = new NativeEvent(30);
    public NativeEvent eventC = new NativeEvent(30);

    public bool GetStatus(string key)
    { //key is the key string
        go.StartCoroutine(GetStatusAsync(key));
        return returnValue;
    }

    IEnumerator GetStatusAsync(string key)
    {
        // Only the low three bits are kept, so each index is 0 to 7; for example 'i' (105) & 7
        // gives 1. These indices later select key characters and shift amounts.
        index1 = key[initCounter++] & 7;
        index2 = key[initCounter++] & 7;
        index3 = key[initCounter++] & 7;

        // + binds tighter than <<, so the character is shifted by index1 + index2 before being
        // ORed with the next one; each of these four lines consumes two characters.
        finalIndexAddValue = (key[initCounter++] << index1 + index2) | key[initCounter++];
        // Parsed as (c << (index1 + index3)) << 5.
        randomValue1 = (key[initCounter++] << index1 + index3 << 5) | key[initCounter++];
        randomValue2 = (key[initCounter++] << index3 + index2) | key[initCounter++];
        randomValue3 = (key[initCounter++] << index1 + index2) | key[initCounter++];

        // Bitwise complement of a character code, so initIndex starts negative; C# % keeps the
        // dividend's sign, but a remainder of zero is still zero in the tests below.
        initIndex = ~key[initCounter++];
        // The loop bounds are character codes taken from the three index positions, so each loop
        // runs about as many times as that code value, e.g. 115 passes for 's'.
        iD = key[index1];
        jD = key[index2];
        kD = key[index3];

        i = 0;
        while (i < iD)
        {
            // After ten passes of the outer loop, count3 makes every later value of i skip the
            // body, which bounds the work.
            if (count3++ > 9)
            {
                i++;
                continue;
            }

            bool restartAll = false;
            bool restartJ;
            // restartJ reruns the whole j loop for the same i, and restartK reruns the k loop for
            // the same j; only the remainder checks below set them.
            do
            {
                restartJ = false;
                eventA.Invoke(new object[1] { i + randomValue1 });
                for (j = 0; j < jD; j++)
                {
                    bool restartK;
                    do
                    {
                        restartK = false;
                        eventB.Invoke(new object[1] { j + randomValue3 });
                        for (k = 0; k < kD; k++)
                        {
                            eventC.Invoke(new object[1] { k + randomValue2 });
                            finalIndex += finalIndexAddValue;

                            // Once count exceeds 10, the remainder checks are skipped, so the
                            // inner loop can trigger only a bounded number of restarts.
                            if (count++ > 10) continue;

                            if (finalIndex % 13 == 0)
                            {
                                // (c & 7) + 65 yields a letter from 'A' to 'H', naming one of the
                                // private methods below as the delegate target; the character
                                // comes from the next unread key position.
                                eventA._delegates.Add(System.Delegate.CreateDelegate(typeof(VoidDelegateInt), this, string.Empty + (char)((key[initCounter++] & 7) + 65)));
                                restartJ = true;
                                break;
                            }
                            else if (finalIndex % 11 == 0)
                            {
                                eventB._delegates.Add(System.Delegate.CreateDelegate(typeof(VoidDelegateInt), this, string.Empty + (char)((key[initCounter++] & 7) + 65)));
                                restartK = true;
                                break;
                            }

                        }
                    } while (restartK);

                    // A break out of the k loop for eventA must also leave the j loop, so that the
                    // do-while above restarts it.
                    if (restartJ) break;

                    // Like count, count2 limits how many times the j-level checks below can run.
                    if (count2++ > 5) continue;

                    if (finalIndex % 17 == 0)
                    {
                        eventC._delegates.Add(System.Delegate.CreateDelegate(typeof(VoidDelegateInt), this, string.Empty + (char)((key[initCounter++] & 7) + 65)));
                        restartJ = true;
                        break;
                    }
                    else if (finalIndex % 5 == 0)
                    {
                        eventC._delegates.Add(System.Delegate.CreateDelegate(typeof(VoidDelegateInt), this, string.Empty + (char)((key[initCounter++] & 7) + 65)));
                        // restartAll sends i back to 0 after both inner loops have been left.
                        restartAll = true;
                        break;
                    }
                }
            } while (restartJ);

            if (restartAll)
            {
                i = 0;
                continue;
            }
            i++;
        }

        // The parity of randomValue1 and the remainders of initIndex pick which event fires last
        // and which pair of fields decides the result. Each event fired here can still change
        // finalIndex, finalIndexMask or initIndex before the test reads them.
        if (randomValue1 % 2 == 0)
        {
            if (initIndex % 3 == 0) eventC.Invoke(new object[1] { randomValue3 });
            else if (initIndex % 8 == 0)
            {
                eventB.Invoke(new object[1] { randomValue2 });
                if (finalIndex % 4 == 0)
                {
                    eventC.Invoke(new object[1] { initIndex });
                    returnValue = ((finalIndex ^ finalIndexMask) % 2) == 0;
                    yield break;
                }
                returnValue = ((finalIndex | initIndex) % 2) == 0;
                yield break;
            }
            eventA.Invoke(new object[1] { initIndex });
            returnValue = ((finalIndex | finalIndexMask) % 2) == 0;
        }
        else
        {
            eventA.Invoke(new object[1] { finalIndexMask });
            returnValue = ((finalIndex ^ initIndex) % 2) == 0;
        }

    }

    /// <summary>
    /// A to H are reached only as delegates added in GetStatusAsync. Each one branches on the
    /// parity of the value passed through NativeEvent.Invoke and updates the shared fields that the
    /// final parity tests read.
    /// </summary>
    private void A(int v)
    {
        if (v % 2 == 0)
        {
            finalIndex -= randomValue1;
            finalIndexMask += randomValue2;
        }
        else
        {
            finalIndexMask += randomValue3;
        }
        randomValue1 |= randomValue2;
    }

    private void B(int v)
    {
        if (v % 2 == 0)
        {
            finalIndex += randomValue3;
            initIndex += randomValue2;
        }
        else
        {
            finalIndexMask += randomValue2;
        }
        randomValue1 &= randomValue3;
    }

    private void C(int v)
    {
        if (v % 2 == 0)
        {
            finalIndex -= randomValue2;
        }
        else
        {
            initIndex += randomValue3;
            finalIndexMask -= randomValue1;
        }
        randomValue2 ^= randomValue3;
    }

    private void D(int v)
    {
        if (v % 2 == 0)
        {
            finalIndex ^= randomValue1;
            finalIndexMask = ~finalIndexMask;
        }
        else
        {
            finalIndexMask |= randomValue3;
        }
        randomValue1 |= randomValue2;
    }

    private void E(int v)
    {
        if (v % 2 == 0)
        {
            finalIndex += randomValue3 >> 3;
            initIndex &= randomValue2;
        }
        else
        {
            finalIndexMask += randomValue2;
        }
        randomValue1 &= randomValue3;
    }

    private void F(int v)
    {
        if (v % 2 == 0)
        {
            initIndex += randomValue3 >> 5;
            finalIndexMask -= randomValue1;
        }
        else
        {
            finalIndex -= randomValue2;
        }
        randomValue3 -= randomValue1;
    }

    private void G(int v)
    {
        if (v % 2 == 0)
        {
            initIndex |= randomValue3;
            finalIndexMask -= randomValue1;
        }
        else
        {
            finalIndex += randomValue2;
        }
        randomValue2 += ~randomValue1;
    }

    private void H(int v)
    {
        if (v % 2 == 0)
        {
            initIndex -= randomValue3;
            finalIndexMask += randomValue1;
        }
        else
        {
            finalIndex |= randomValue2;
        }
        randomValue2 += randomValue1;
    }

    /// <summary>
    /// Signature shared by A to H, so CreateDelegate can bind them by name.
    /// </summary>
    public delegate void VoidDelegateInt(int a);
}


/// <summary>
/// Holds a list of delegates and calls them in insertion order.
/// </summary>
public class NativeEvent
{
    public List<System.Delegate> _delegates = new List<System.Delegate>();

    public NativeEvent(int initPoolSize = 30)
    {
        // Capacity only preallocates space; the list still starts with zero delegates.
        _delegates.Capacity = initPoolSize;
    }

    public void Invoke(params object[] objs)
    {
        for (int i = 0; i < _delegates.Count; i++)
        {
            // DynamicInvoke passes objs as the argument list, so each delegate must accept exactly
            // those arguments. Count is re-read on each pass, so a delegate added during the loop
            // would also be called.
            _delegates[i].DynamicInvoke(objs);
        }
    }

}
