/*
 * Keeps string pairs in two parallel ArrayLists found by linear search, with typed getters that
 * parse the stored text on each read. Save writes one key=value line per entry under
 * Application.dataPath, and Load reads that format back. The public keys and values lists must
 * keep the same length and matching indexes, since every method pairs them by position.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zensator {


public class SimpleDictionary
{
    /// <summary>
    /// A missing key gives an empty string, so the parsing getters then return 0 or false.
    /// </summary>
    public string Get(string key)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if ((string)keys[i] == key)
                return (string)values[i];
        }
        return "";
    }

    public int GetInt(string key)
    {
        int nRet;

        int.TryParse(Get(key), out nRet);

        return nRet;
    }

    public float GetFloat(string key)
    {
        float fRet;

        float.TryParse(Get(key), out fRet);

        return fRet;
    }


    /// <summary>
    /// Reads one digit from every even position and skips the character between. E.g. "1,2,3" gives
    /// [1, 2, 3], while "1,2," gives [1, 2, 0] because the array is sized from length / 2 + 1.
    /// </summary>
    public int[] GetIntArray(string key)
    {
        string strVal = Get(key);
        int j = 0;
        int[] n = new int[(strVal.Length / 2) + 1];
        for (int i = 0; i < strVal.Length; i++)
        {
            if (i % 2 == 0)
            {
                int.TryParse(strVal[i].ToString(), out n[j++]);
            }
        }

        return n;
    }

    public float[] GetFloatArray(string name, char separator)
    {
        // A missing key splits into one empty piece, which float.Parse rejects with an exception.
        String[] strArr = Get(name).Split(separator);
        float[] floatArr = new float[strArr.Length];

        for (int i = 0; i < floatArr.Length; ++i)
        {
            floatArr[i] = float.Parse(strArr[i]);
        }

        return floatArr;
    }

    public int[] GetIntArray(string name, string compare)
    {
        string strGetValue = Get(name);
        int cutCount = 0;

        int startIndex = 0;
        int pieceLength = 0;

        char[] charGetValue = strGetValue.ToCharArray();

        // Each single character is compared with compare, so only a one-character separator is
        // counted.
        for (int i = 0; i < strGetValue.Length; i++)
        {
            if (charGetValue[i].ToString() == compare)
            {
                cutCount++;
            }
        }

        string[] strTemp = new string[cutCount + 1];
        int[] nArray = new int[cutCount + 1];


        for (int i = 0; i < cutCount + 1; i++)
        {
            int separatorIndex = strGetValue.IndexOf(compare, startIndex);
            if (i != cutCount)
            {
                pieceLength = separatorIndex - startIndex;
            }
            else
            {
                pieceLength = strGetValue.Length - startIndex;
            }

            // The value is reparsed as each character is appended, so the last pass holds the
            // whole piece. E.g. "12;3" yields [12, 3], and an empty piece stays 0.
            for (int j = startIndex; j < pieceLength + startIndex; j++)
            {
                strTemp[i] = strTemp[i] + charGetValue[j];

                nArray[i] = int.Parse(strTemp[i]);

            }

            startIndex = separatorIndex + 1;

        }


        return nArray;
    }

    public bool GetBool(string key)
    {
        bool bRet;

        bool.TryParse(Get(key), out bRet);

        return bRet;
    }

    public void Set(string key, string val)
    {

        for (int i = 0; i < keys.Count; i++)
        {
            if ((string)keys[i] == key)
            {
                values[i] = val;
                return;
            }
        }

        keys.Add(key);
        values.Add(val);
    }


    public void Remove(string key)
    {

        for (int i = 0; i < keys.Count; i++)
        {
            if ((string)keys[i] == key)
            {
                keys.RemoveAt(i);
                values.RemoveAt(i);
                return;
            }
        }
    }

    public void Save(string fileName)
    {
        System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.dataPath + "/" + fileName);

        for (int i = 0; i < keys.Count; i++)
        {
            sw.WriteLine(keys[i] + "=" + values[i]);
        }

        sw.Close();
    }

    /// <summary>
    /// Opens fileName under Application.dataPath, where Save writes it. Current entries are
    /// cleared first.
    /// </summary>
    public void Load(string fileName)
    {
        keys = new ArrayList();
        values = new ArrayList();

        string data = "-";

        // Any read error is swallowed, leaving the entries read before it in place.
        try
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(Application.dataPath + "/" + fileName);


            data = sr.ReadLine();

            while (data != null)
            {
                int index = data.IndexOf("=");
                // Lines with no '=' or starting with '=' are skipped. The text after the first '='
                // becomes the value, and a repeated key keeps the last line's value through Set.
                if (index > 0)
                {
                    Set(data.Substring(0, index), data.Substring(index + 1));
                }

                data = sr.ReadLine();
            }

            sr.Close();
        }
        catch (Exception)
        {

        }
    }

    public int Count()
    {
        return keys.Count;
    }

    public ArrayList keys = new ArrayList();
    public ArrayList values = new ArrayList();
}


}
