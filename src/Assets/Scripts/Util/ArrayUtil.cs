/*
 * Builds new arrays one element longer or shorter than the input, leaving the input untouched.
 * type is the element type of the result.
 */
using UnityEngine;
using System;

public static class ArrayUtil
{
    /// <summary>
    /// nIdx may range from 0 to Length. For example, [a,b,c] with x at index 1 shifts b and c up
    /// one slot and gives [a,x,b,c].
    /// </summary>
    public static Array Insert(Array arr, object value, int nIdx, Type type)
    {
        Array temp = Array.CreateInstance(type, arr.Length + 1);

        if (nIdx > 0)
        {
            Array.Copy(arr, temp, nIdx);
        }


        if (nIdx < arr.Length)
        {
            // Copy up
            Array.Copy(arr, nIdx, temp, nIdx + 1, arr.Length - nIdx);
        }

        temp.SetValue(value, nIdx);
        return temp;
    }

    public static Array Add(Array arr, object value, Type type)
    {
        Array temp = Array.CreateInstance(type, arr.Length + 1);
        Array.Copy(arr, temp, arr.Length);
        temp.SetValue(value, arr.Length);
        return temp;
    }
    /// <summary>
    /// Returns the same array, not a copy, when value is absent. An int argument binds to the index
    /// overload, so removing an int by value needs an object cast.
    /// </summary>
    public static Array Remove(Array arr, object value, Type type)
    {
        int idx = Array.IndexOf(arr, value);
        if (idx == -1)
        {
            return arr;
        }
        return Remove(arr, Array.IndexOf(arr, value), type);
    }
    public static Array Remove(Array arr, int nIdx, Type type)
    {
        Array temp = Array.CreateInstance(type, arr.Length - 1);

        if (nIdx > 0)
        {
            Array.Copy(arr, temp, nIdx);
        }

        if (nIdx < (arr.Length - 1))
        {
            // Copy down
            Array.Copy(arr, nIdx + 1, temp, nIdx, arr.Length - nIdx - 1);
        }

        return temp;
    }
}
