/*
 * Holds per-player session values, among them the next daily reward claim time that
 * DailyStatusCalculation reads and writes, and saves and loads them as JSON through FileEncryptor
 * at AppConfig's session path.
 */
using UnityEngine;

[System.Serializable]
public class SessionDataModel
{
    public long level;
	public string profileName;
	public bool isDailyRewardClaimed;
	public int dailyRewardNextClaimTime;
	public string profilePicPath;
	public string profilePicName;

	/// <summary>
	/// SerializeField makes JsonUtility save the private trade count; JsonUtility does not
	/// serialize the NoOfTrades property itself.
	/// </summary>
	[SerializeField]
	private int noOfTrades;

	public SessionDataModel(string defaultProfileName)
	{
        level = 1;
		profileName = defaultProfileName;
	}

	//Properties
	public int NoOfTrades
	{
		get { return noOfTrades; }
		set { noOfTrades = value; }
	}

	//Public Methods
	public static SessionDataModel Read()
	{
		var data = FileEncryptor.Read(AppConfig.Instance.SessionInfoPath);
		SessionDataModel sessionInfoObject = JsonUtility.FromJson<SessionDataModel>(data);
		return sessionInfoObject;
	}

	public void Write()
	{
		var data = JsonUtility.ToJson(this);
		FileEncryptor.Write(AppConfig.Instance.SessionInfoPath, data);
	}
}
