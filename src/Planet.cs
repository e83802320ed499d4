/*
 * Holds a background sprite, and + returns a new array with one planet appended, leaving the
 * original array unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Planet
{
    public Sprite bg;

    public static Planet[] operator +(Planet[] a, Planet b)
    {
        List<Planet> newArray = new List<Planet>(a.Length + 1);
        newArray.AddRange(a);
        newArray.Add(b);
        return newArray.ToArray();
    }
}
