/*
 * Static table of single characters, filled once in the static constructor.
 */
using UnityEngine;

public static class StringTable
{
    public static string[] Fanti;

    static StringTable()
    {
        // Index 0 stays null, so valid lookups use indexes 1 to 10.
        Fanti = new string[11];
        Fanti[1] = "壹";
        Fanti[2] = "贰";
        Fanti[3] = "叁";
        Fanti[4] = "肆";
        Fanti[5] = "伍";
        Fanti[6] = "陆";
        Fanti[7] = "柒";
        Fanti[8] = "捌";
        Fanti[9] = "玖";
        Fanti[10] = "拾";
    }
}
