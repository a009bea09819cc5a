/*
 * Rough validators for JSON object text that look only at curly braces.
 */
using UnityEngine;

public class JsonChecker
{

    public static bool Check(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return false;
        }

        if (json.Length <= 0)
        {
            return false;
        }

        if (json[0] == '{' && json[json.Length - 1] == '}')
        { 
            return true;
        }
        return false;
    }

    /// <summary>
    /// Braces inside string values are counted too, and only the final total must be zero: "{}{}"
    /// passes, while "{}}{}" ends at -1 and fails.
    /// </summary>
    public static bool LongCheck(string json)
    {
        // Basice check
        if (!Check(json))
        {
            return false;
        }

        // Deep check
        int counter = 0;
        for (int i = 0; i < json.Length; i++)
        { 
            if (json[i] == '{')
            {
                counter++;
            }
            else if (json[i] == '}')
            {
                counter--;
            }
        }
        return counter == 0;
    }
}
