/*
 * Converts between DateTime and whole seconds since midnight on 1970-01-01, stored as int.
 */
using System;
using System.Globalization;
public class TimeUtility {

    public static int ONEHOUR=3600;
    public static int SecondsToMinutes=60;

    public static int TimeToInt(DateTime dt)
    {
        DateTime uStart = Convert.ToDateTime("1970-01-01 00:00:00");
        TimeSpan toNow = dt.Subtract(uStart);
        string result = toNow.TotalSeconds.ToString(CultureInfo.InvariantCulture);
        // Fractional seconds are cut off at the decimal point, so 1.5 s becomes 1.
        if (result.IndexOf(".") != -1) result = result.Substring(0, result.IndexOf("."));
        return int.Parse(result, CultureInfo.InvariantCulture);
    }

    public static DateTime IntToTime(int number)
    {
        DateTime uStart = Convert.ToDateTime("1970-01-01 00:00:00");
        // One second is 10,000,000 ticks, so 3600 gives 01:00 on 1970-01-01.
        var time = uStart.Ticks + Convert.ToInt64(number) * 10000000;
        DateTime start = new DateTime(time);
        return start;
    }

    public static int StringToTimeInt(string timeString)
    {
        return TimeToInt(Convert.ToDateTime(timeString));
    }
}
