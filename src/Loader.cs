/*
 * Before the first scene loads, instantiates a copy of the Resources asset WisGlobal3.
 */
using UnityEngine;
using System;

public static class Loader
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void BeforeSceneLoad()
    {
        UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("WisGlobal3"));
    }
}
