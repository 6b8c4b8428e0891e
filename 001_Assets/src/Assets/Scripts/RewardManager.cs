/*
 * Grants a daily login reward that counts up for consecutive days, with all times in whole UTC
 * hours since the Unix epoch. The counter and the next allowed hour are kept in PlayerPrefs. Each
 * claim moves the next allowed hour to 09:00 UTC on the following day and schedules a local
 * notification for that moment.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardManager : MonoBehaviour
{
	[NonSerialized]
	private static string dailyCountKey = "DailyCount";
	
	[NonSerialized]
	private static string nextDailyKey = "NextDaily";
	
	/// <summary>
	/// Hour of the UTC day at which the next reward opens.
	/// </summary>
	[NonSerialized]
	private static int giveRewardAt = 9;
	
	// Singleton design pattern
	[NonSerialized]
	private static RewardManager instance;
	
	private void Awake ()
	{
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
		else // disable ourself because we already had instance
		{
			enabled = false;
		}
	}
	
	public static int GetDailyReward()
	{
		int count;
		
		if (ShouldGetDailyReward())
		{
			PlayerPrefs.SetInt(dailyCountKey, PlayerPrefs.GetInt(dailyCountKey) + 1);
			// Example: a timestamp of 100000 s gives day 1, so the next midnight is hour 48 and
			// the next reward opens at hour 57; the notification delay is 57*3600 - 100000 =
			// 105200 s.
			PlayerPrefs.SetInt(nextDailyKey,  GetMidNightHour(1) + giveRewardAt);
			
			// set up daily reward notification
			PushManager.ScheduleLocalNotification("daily", "Daily Reward", "Daily reward is out, come and collect it", ToSec(PlayerPrefs.GetInt(nextDailyKey)) - GetTimestamp());
			
			count = PlayerPrefs.GetInt(dailyCountKey);
		}
		else
		{
			// A return of 0 means nothing is claimable now; any positive value is the streak count
			// just reached.
			count = 0;
		}
		
		return count;
	}

	private static bool ShouldGetDailyReward()
	{
		if (PlayerPrefs.HasKey(nextDailyKey) == false)
		{
			return true;
		}
		else
		{
			// A negative diff means the next reward hour has not come yet. For example, with the
			// next reward at hour 57, hour 60 gives a diff of 3 and the streak continues.
			int diff = GetCurrentHour() - PlayerPrefs.GetInt(nextDailyKey);
			
			if(diff >= 0)
			{
				if(diff >= 24)
				{
					// A diff of 24 or more means a whole claim window was missed, so the streak
					// restarts and the increment in GetDailyReward makes it 1.
					PlayerPrefs.SetInt(dailyCountKey, 0);
				}
					
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	private static int GetCurrentHour()
	{
		return GetTimestamp() / 60 / 60;
	}
	
	private static int GetMidNightHour(int offset)
	{
		return GetCurrentDay() * 24 + offset * 24;
	}
	
	private static int GetCurrentDay()
	{
		return GetTimestamp() / 24 / 60 / 60;
	}
	
	private static int GetTimestamp()
	{
		return (int)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1) ).TotalSeconds;
	}
	
	private static int ToHour(int sec)
	{
		return sec / 3600;
	}
	
	private static int ToSec(int hour)
	{
		return hour * 3600;
	}
}
