/*
 * Static sampling hooks with empty bodies, so every call has no effect.
 */
using UnityEngine;

public class TimeKeeper2 : MonoBehaviour
{
    public static void BeginSample(string key){}
    public static void EndSample(string key){}
    public static void DumpSamples(){}
    public static void ResetSamples(){}
}
