/*
 * Tracks when each group of launch data was last fetched and drives the launch downloads.
 * GetLatestTimeStamps resets the state and calls LaunchAPI, which adds one entry to downloads for
 * each request it starts. The request callbacks hand work back to the main thread through
 * UnityMainThreadDispatcher and call OnDownloadFinished, which pops an entry, reports progress and
 * raises OnLaunchDownloadsFinished once the list is empty. Read loads the stored timestamps from
 * an encrypted JSON file, and Write saves them after every finished entry.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class TimeStamps
{
	/// <summary>
	/// The six timestamp strings are the only fields marked for serialization, so they are what
	/// Read and Write carry through JsonUtility.
	/// </summary>
	[SerializeField]
	private string levels;
	[SerializeField]
	private string teams;
	[SerializeField]
	private string loginBanners;
	[SerializeField]
	private string messageBanners;
	[SerializeField]
	private string adsBanners;
	[SerializeField]
	private string avatars;


	public bool IsLaunchDownloadFinished { get; private set; }

	public Action OnLaunchDownloadsFinished;
	public Action<int> OnSingleLaunchAPIFinished;

	/// <summary>
	/// Pending downloads; only the count matters, since OnDownloadFinished removes the first entry
	/// whatever key it is given.
	/// </summary>
	List<string> downloads;

	GameManager gameManager;

	List<BannerDetailsModel> bannerDetailsList;

	public void GetLatestTimeStamps()
	{
		IsLaunchDownloadFinished = false;
		gameManager = GameManager.getInstance();
		downloads = new List<string>();

		LaunchAPI();
	}

	private void LaunchAPI()
	{
		bool serverTimeStamps = false;

		// The candidate values are the current local time as text; the guarded branches below also
		// need serverTimeStamps, so only teams and login banners are requested unconditionally.
		TimeStamps newTimeStamps = new TimeStamps();
		newTimeStamps.levels = DateTime.Now.ToString();
		newTimeStamps.teams = DateTime.Now.ToString();
		newTimeStamps.loginBanners = DateTime.Now.ToString();
		newTimeStamps.messageBanners = DateTime.Now.ToString();
		newTimeStamps.adsBanners = DateTime.Now.ToString();
		newTimeStamps.avatars = DateTime.Now.ToString();

        //Check with levels
        if (!newTimeStamps.levels.Equals(levels))
        {
            if (serverTimeStamps)
            {
                downloads.Add(newTimeStamps.levels);
                DownloadLevels("levels");
                levels = newTimeStamps.levels;
            }
        }

        // Teams are requested on every launch; DownloadTeams decides from the response whether the
        // logo zip must also be fetched.
        downloads.Add("teams");
        DownloadTeams("teams");

		//Check login banners. Mandatory call.
		downloads.Add("loginBanners");
		DownloadLoginBanners("loginBanners");
		
		//Check ads banners
		if (!newTimeStamps.adsBanners.Equals(adsBanners))
		{
            if (serverTimeStamps)
            {
                downloads.Add(newTimeStamps.adsBanners);
                DownloadAdsBanners("adsBanners");
                adsBanners = newTimeStamps.adsBanners;
            }

		}
		
		//Check Message Banners
		if (!newTimeStamps.messageBanners.Equals(messageBanners))
		{
            if (serverTimeStamps)
            {
                downloads.Add(newTimeStamps.messageBanners);
                DownloadMessageBanners("messageBanners");
                messageBanners = newTimeStamps.messageBanners;
            }
		}
		
		//Check Avatars
		if (!newTimeStamps.avatars.Equals(avatars))
		{
            if (serverTimeStamps)
            {
                downloads.Add(newTimeStamps.avatars);
                DownloadAvatars("avatars");
                avatars = newTimeStamps.avatars;
            }
		}

		//Notify right away when no download is pending
		if (downloads.Count == 0)
		{
			OnLaunchDownloadsFinished?.Invoke();
			Write();
		}
	}

	private void DownloadLevels(string timestamp)
	{
		gameManager.apiHandler.GetLevelsInfo(true, (status, data) => {
			if (status)
			{
				FileEncryptor.Write (AppConfig.Instance.LevelsInfoPath, JsonUtility.ToJson (data));
			}

			UnityMainThreadDispatcher.Instance().Enqueue(() =>
			{
				OnDownloadFinished(timestamp);
			});
		});
	}

	private void DownloadTeams(string timestamp)
	{
		string teamsInfoPath = AppConfig.Instance.TeamsInfoPath;
		string logoImagesPath = AppConfig.Instance.LogoImagesPath;

		string cachePath = Application.temporaryCachePath;
        string persistentDataPath = Application.persistentDataPath;

		// Checked before the request, so an empty logo folder forces the zip download even when
		// the stored time matches; CreateDirectory returns the existing folder if it is already
		// there.
		bool isTeamDirectoryEmpty = true;
		DirectoryInfo teamsCachePath = Directory.CreateDirectory(logoImagesPath);
		FileInfo[] teamsCacheFiles = teamsCachePath.GetFiles();
		if (teamsCacheFiles.Length > 0)
		{
			isTeamDirectoryEmpty = false;
		}

		gameManager.apiHandler.GetTeamsList(true, (bool status, TeamsZipModel responseModel) =>
		{
			// The response is cached only when status is true.
			if (status)
			{
				FileEncryptor.Write (teamsInfoPath, JsonUtility.ToJson (responseModel));
			}

			UnityMainThreadDispatcher.Instance().Enqueue(() =>
			{
				if(status)
				{
					gameManager.allTeams = responseModel.list;

					string zipImagesName = AppConfig.Instance.LOGO_IMAGES_FOLDER + ".zip";
					string cacheFile = cachePath + "/" + zipImagesName;
					if (!string.IsNullOrEmpty(responseModel.zip_url))
					{
						// The zip is fetched again when the server gives no modified time, the
						// time differs from the stored teams value, the cached zip is missing, or
						// the logo folder was empty.
						if (string.IsNullOrEmpty(responseModel.zip_last_modified_time) || !responseModel.zip_last_modified_time.Equals(teams) || !File.Exists(cacheFile) || isTeamDirectoryEmpty)
						{
							// This adds a second pending entry for the zip; the finish call below
							// pops the teams entry and the zip callback pops this one later, so
							// the count stays balanced.
							downloads.Add(responseModel.zip_last_modified_time);
							gameManager.allTeams = responseModel.list;
							gameManager.apiHandler.Download(responseModel.zip_url, cachePath, zipImagesName, (isDownloaded) => 
							{
								if (isDownloaded) {
									ZipUtil.Unzip(cacheFile, logoImagesPath);
								}

								UnityMainThreadDispatcher.Instance().Enqueue(() =>
								{
									// The stored teams time is updated whether or not the download
									// succeeded.
									teams = responseModel.zip_last_modified_time;
									OnDownloadFinished(timestamp);
								});
							});
						}
					}
				}
				OnDownloadFinished(timestamp);
			});
		});
	}

	private void DownloadLoginBanners(string timestamp)
	{
		string loginBannersInfoPath = AppConfig.Instance.LoginBannersInfoPath;

		// The caller adds exactly one entry to downloads for this call, and it is always finished
		// on every path.
		gameManager.apiHandler.GetBannersData("login", true, (bool isSuccess,  List<BannerDetailsModel> bannerDetailsList) => 
		{
			BannerResponseModel bannerResponseModel = new BannerResponseModel ();
			bannerResponseModel.data = bannerDetailsList;
			// The response is written to the login banners file even when the request failed.
			FileEncryptor.Write (loginBannersInfoPath, JsonUtility.ToJson (bannerResponseModel));

			UnityMainThreadDispatcher.Instance().Enqueue(() =>
			{
				if (isSuccess && bannerDetailsList.Count > 0)
				{
					this.bannerDetailsList = bannerDetailsList;
					bool isBannersDirectoryAvailable = Directory.Exists(AppConfig.Instance.LaunchBannersCachePath);

					// Banners are downloaded again when the first banner's c_dt differs from the
					// stored value, the cache folder is missing, or its first file "0" is absent;
					// the old folder is then deleted so no earlier images remain.
					if (!bannerDetailsList[0].c_dt.Equals(loginBanners) || !isBannersDirectoryAvailable || !File.Exists(AppConfig.Instance.LaunchBannersCachePath + "/0"))
					{
						if(isBannersDirectoryAvailable)
						{
							Directory.Delete(AppConfig.Instance.LaunchBannersCachePath, true);
						}
						Directory.CreateDirectory(AppConfig.Instance.LaunchBannersCachePath);
						loginBanners = bannerDetailsList[0].c_dt;
						DownloadBanner(0);
					}
					else
					{
						OnDownloadFinished(loginBanners);
					}
				}
				else
				{
					// With no banners, the pending entry is finished at once so the counter stays
					// balanced.
					loginBanners = "loginBanners";
					OnDownloadFinished(loginBanners);
				}
			});
		});
	}

	/// <summary>
	/// Downloads banners one at a time, each saved under its index as the file name, each
	/// completion starting the next. Progress of 1 is reported for every banner but the last, and
	/// after the last the pending entry is finished. With 3 banners: 0 done reports and starts 1, 1
	/// done reports and starts 2, 2 done finishes.
	/// </summary>
	private void DownloadBanner(int bannerIndex)
	{
		GameManager.getInstance().DownloadFile(bannerDetailsList[bannerIndex].a_img, AppConfig.Instance.LaunchBannersCachePath, bannerIndex + "", QueuePriority.High, null, (Sprite sprite) =>
		{
			bannerIndex += 1;
			if (bannerIndex >= bannerDetailsList.Count)
			{
				OnDownloadFinished(loginBanners);
			}
			else
			{
				OnSingleLaunchAPIFinished?.Invoke(1);
				DownloadBanner(bannerIndex);
			}
		});
	}

	/// <summary>
	/// Ads and message banners make no request; each just finishes the pending entry it was given.
	/// </summary>
	private void DownloadAdsBanners(string timestamp)
	{
		OnDownloadFinished(timestamp);
	}

	private void DownloadMessageBanners(string timestamp)
	{
		OnDownloadFinished(timestamp);
	}

	public void DownloadAvatars(string timestamp)
	{
		string cachePath = Application.temporaryCachePath;
		string persistentDataPath = Application.persistentDataPath;

		// The old profile pictures are deleted before the new archive is downloaded and unzipped
		// into the same folder, and the entry is finished after the unzip.
		gameManager.apiHandler.GetProfilePics(true, (bool status, AvatarDataResponseModel userData) => {

			if(status)
			{
				string path = AppConfig.Instance.ProfilePicsPath;
				DirectoryInfo directory = new DirectoryInfo(path);
				foreach (FileInfo file in directory.GetFiles()) 
				{
					file.Delete ();
				}

                PlayerPrefs.SetString("ProfilePicAppendLink", userData.avtr_bkt_cloud_url);

				UnityMainThreadDispatcher.Instance().Enqueue(() =>
				{
					gameManager.DownloadFile(userData.avtr_cloud_url, cachePath, "avatarimages.zip", QueuePriority.High, null, delegate(Sprite s) {

						path = AppConfig.Instance.ProfilePicsPath;
						ZipUtil.Unzip (cachePath + "/avatarimages.zip", path);
						OnDownloadFinished(timestamp);
					});
				});
			}
		});
	}

	private void OnTeamsDownloadFinished()
	{
		OnDownloadFinished("teams");
	}

	/// <summary>
	/// Each call pops one entry and reports progress of 5, and the timestamps are saved every time.
	/// With teams and loginBanners pending, the first call leaves one, and the second empties the
	/// list and raises OnLaunchDownloadsFinished.
	/// </summary>
	private void OnDownloadFinished(string key)
	{
		if (downloads.Count > 0){
			OnSingleLaunchAPIFinished?.Invoke(5);
			downloads.RemoveAt(0);
		}

		if (downloads.Count == 0)
		{
			IsLaunchDownloadFinished = true;
			OnLaunchDownloadsFinished?.Invoke();
		}
		Write();
	}

	/// <summary>
	/// Returns the saved timestamps, or a fresh instance with teams set to "-1" and the other
	/// timestamps null when no file exists.
	/// </summary>
	public static TimeStamps Read()
	{
		string timeStampsPath = AppConfig.Instance.TimeStampsPath;

		if (File.Exists (timeStampsPath))
		{
			string json = FileEncryptor.Read (timeStampsPath);
			return JsonUtility.FromJson<TimeStamps>(json);
		}

		TimeStamps ts =  new TimeStamps ();
		ts.teams = "-1";
		return ts;
	}

	private void Write()
	{
		string json = JsonUtility.ToJson(this);
		FileEncryptor.Write (AppConfig.Instance.TimeStampsPath, json);
	}
}
