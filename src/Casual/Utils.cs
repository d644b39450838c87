using System;
using System.Security.Cryptography;

namespace Casual {
    public class Utils
{
    #region js时间戳
    /// <summary>
    /// 时间戳转为C#格式时间
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static DateTime ConverIntDataTime(uint d)
    {
        // The UTC time d seconds past the epoch is converted to the device zone, with the offset
        // at that time. For example, d = 3600 gives one hour past the epoch, in local time.
        DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0);
        return TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(d));
    }
    #endregion

    //秒数转分秒(02:02)
    public static string sec_to_hms(int duration)
	{
		// Hours fold into minutes: 3725 gives "62:05", 65 gives "01:05", and 5 gives "00:05".
		var ts = new TimeSpan(0, 0, Convert.ToInt32(duration));
		string str = "";
		if (ts.Hours > 0)
		{
			str = string.Format("{0:00}", ts.Hours*60+ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
		}

		if (ts.Hours == 0 && ts.Minutes > 0)
		{
			str = string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
		}

		if (ts.Hours == 0 && ts.Minutes == 0)
		{
			str = "00:" + string.Format("{0:00}", ts.Seconds);
		}

		return str;
	}

	// bflag true 获取秒  ，false 获取毫秒
	public static long GetTimeStamp(bool bflag = true)
	{
		DateTime nowTime = DateTime.UtcNow;
		TimeSpan ts = nowTime - new DateTime(1970, 1, 1, 0, 0, 0, 0);

		long time;
		if (bflag)
		{
			// Convert.ToInt64 rounds to the nearest whole number instead of truncating, so 1.6
			// becomes 2.
			time = Convert.ToInt64(ts.TotalSeconds);
		}
		else
		{
			time = Convert.ToInt64(ts.TotalMilliseconds);
		}

		return time;

	}
}
}
