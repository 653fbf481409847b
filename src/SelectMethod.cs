/*
 * Holds two private static methods: a comparison that always returns -1 and an extension that
 * always returns null.
 */
using UnityEngine;

public static class SelectMethod 
{
    static int Compare(IController a, IController b)
    {
        return -1;
    }
    static IController Test(this IController iCtrl)
    {
        return null;
    }
}
