/*
 * Shared mutable static index and flags, with their starting values.
 */
using UnityEngine;

public static class StaticData
{
    public static int current_index = 0;
    public static bool isFirst = false;
    public static bool isReset = true;
    public static bool isShowCardPanel = false;
}
