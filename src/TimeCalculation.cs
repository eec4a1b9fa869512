using System;
using UnityEngine;

public static class TimeCalculation
{
	private static int serverTimeStamp;
	/// <summary>
	/// Both sides are converted to local time, so the difference approximates Unix seconds.
	/// </summary>
	public static int LocalTimeStamp
	{
		get
		{
			DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			// The date is set in the Epoch timezone so we change it into 
			dtDateTime = dtDateTime.ToLocalTime();
			TimeSpan t = DateTime.Now.ToLocalTime() - dtDateTime;
			return (int)t.TotalSeconds;
		}
	}

	public static int ServerTimeStamp
	{
		get
		{
			// (GameStartLocalTimeStamp - LocalTimeStamp) gives no: of sec between Timestep that we got from server and time that we stored
			// And then we add it to the serverTimeStamp to get the current ServerTimeStamp

			return serverTimeStamp + (LocalTimeStamp - GameStartLocalTimeStamp) - 36000;
		}
		set { serverTimeStamp = value; }
	}


	public static int GameStartLocalTimeStamp { get; set; }

	/// <summary>
	/// The input is read as milliseconds, not seconds.
	/// </summary>
	public static DateTime FromUnixTime(long unixTime)
	{
		var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return epoch.AddMilliseconds(unixTime).ToLocalTime();
	}
}
