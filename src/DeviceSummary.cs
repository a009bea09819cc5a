/*
 * Offers static yes/no device queries. The first three each create a fresh DeviceInformation and
 * pass it a fixed key, so every call starts from zeroed state and the same key always gives the
 * same answer. The last two compute a bool purely from fixed character data.
 */
using UnityEngine;
using System.Security.Cryptography;

public class DeviceSummary
{

    public static bool GetIsDeviceStorageFull()
    {
        DeviceInformation d = new DeviceInformation();
        return d.GetStatus("isDeviceStorageFull");
    }

    public static bool GetIsDeviceHasLargeMemory()
    {
        DeviceInformation d = new DeviceInformation();
        return d.GetStatus("isDeviceHasLargeMemory");
    }

    public static bool GetIsDeviceHasMultiCoreCPU()
    {
        DeviceInformation d = new DeviceInformation();
        return d.GetStatus("isDeviceHasMultiCoreCPU");
    }

    public static bool GetIsFloatBugExists()
    {
        string bugInfo = "MzhGSklqbGRnKjgjKSEuZGY/c2RkQUFmZ3x7NER3ZGY=";
        // Each & 7 keeps a value from 0 to 7, used as shift amounts on the next line, where +
        // binds tighter than <<.
        int counter = 0, i1 = bugInfo[0] & 7, i2 = bugInfo[1] & 7, i3 = bugInfo[2] & 7;//Extracting index values
        int i = (bugInfo[3] << i1 + i2) + bugInfo[4], j = (bugInfo[5] << i1 + i3) + bugInfo[6], k = (bugInfo[7] << i2 + i3) + bugInfo[8];
        // The loop repeats only when i % 13 != 0 and j % 21 == 0, and since j never changes, any
        // other path leaves on the first pass. i grows by 15, and because 15 and 19 share no
        // factor, i % 19 reaches 0 within 19 passes unless i % 13 reaches 0 first.
        while (true)
        {
            counter += i;
            i += 15;
            if (i % 19 == 0) break;
            if (i % 13 != 0)
            {
                counter += j;
                if (j % 21 == 0) continue;
            }
            counter += k;
            if (k % 23 != 0) return (counter % 2) != 0;
            break;
        }
        // The complement flips every bit, so the parity of counter is reversed.
        counter = ~counter;
        if (i + j < k * 2) return (counter % 2) != 0;
        return (counter % 3) != 0;
    }

    public static bool GetIsVectorBugExists()
    {
        string testString = "LTNTYDI4dTRlUjQ5dTMpSkZPUEozKSo+PGFENDU4fWRmRElG";
        Matrix4x4 matrix = new Matrix4x4();
        bool flag = true;
        int cIndex = testString[25];
        int dIndex = testString[22];
        int eIndex = testString[24];
        int fIndex = testString[26];
        // Columns 0 to 2 take character codes; column 3 keeps the zeros from new Matrix4x4().
        matrix.SetColumn(0, new Vector4(testString[9], testString[11], testString[1], testString[2]));
        matrix.SetColumn(1, new Vector4(testString[3], testString[5], testString[16], testString[4]));
        matrix.SetColumn(2, new Vector4(testString[2], testString[20], testString[8], testString[8]));
        // dIndex, eIndex and fIndex are positive character codes, and each doubling grows one of
        // them, so the first two branches eventually stop firing. flag lets the third branch fire
        // only once. startRow says from which row down to row 2 the matrix is rewritten.
        while (true)
        {
            int startRow;
            if (dIndex > eIndex)
            {
                eIndex *= 2;
                startRow = 0;
            }
            else if (eIndex > fIndex)
            {
                fIndex *= 2;
                startRow = 1;
            }
            else if (fIndex > dIndex && flag)
            {
                flag = false;
                startRow = 2;
            }
            else
            {
                break;
            }

            if (startRow <= 0)
            {
                cIndex += testString[26];
                // A three-argument Vector4 sets w to 0.
                matrix.SetRow(0, new Vector4(testString[29] + cIndex, testString[30] - cIndex, testString[28] + cIndex));
            }
            if (startRow <= 1)
            {
                cIndex += testString[0];
                matrix.SetRow(1, new Vector4(testString[27] - cIndex, testString[4] + cIndex, testString[12] - cIndex));
            }
            cIndex += testString[10];
            matrix.SetRow(2, new Vector4(testString[18] + cIndex, testString[5] + cIndex, testString[17] - cIndex));
        }
        // MultiplyPoint divides by the value produced by the bottom row; the squared length is
        // then truncated to int, XORed with cIndex and tested for evenness.
        return (((int)matrix.MultiplyPoint(new Vector3(testString[6], testString[11], testString[14])).sqrMagnitude ^ cIndex) % 2) == 0;
    }
}
