/*
 * Array and float helpers that use Unity's random generator.
 */
using UnityEngine;

public static class SCExtensions {

    /// <summary>
    /// Fisher–Yates shuffle in place: the int Range excludes its upper bound, so j falls in 0..i
    /// and each slot from the end swaps with itself or an earlier slot.
    /// </summary>
    public static void Shuffle<T>(this T[] array) 
    {
        int n = array.Length;
        for (int i = n - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }

    /// <summary>
    /// The array must be non-empty, because Range(0, 0) returns 0, which is not a valid index for
    /// an empty array.
    /// </summary>
    public static T Random<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// Clamps into [min, max] and maps onto 0..1, e.g. value 15, min 10, max 20 gives 5 / 10 = 0.5,
    /// and value 25 clamps to 20 and gives 1.
    /// </summary>
    public static float Normalize(this float value, float min, float max) 
    {
        return (value = Mathf.Clamp(value, min, max) - min) / (max - min);
    }
}
