/*
 * Holds a lazily created single instance that maps localization keys to text for the current
 * language. LoadLanguage reads Resources/Localization/<code> as JSON into the dictionary, then
 * tells each subscribed ILocalizable to refresh. LoadUsingSystemLanguage reads the Android locale,
 * maps it to one of the supported codes through SetLanguague, and loads that pack. GetText falls
 * back to the key itself for missing entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationManager
{

//  LocalizationManager

	static private string _countryCode=string.Empty;
    private static LocalizationManager m_Instance      = null;

    /// <summary>
    /// Holds the English name of the chosen language, set only by SetLanguague, and stays null
    /// until that runs.
    /// </summary>
    private string selectedLanguage_server;
	
    Dictionary<string, string> m_LanguagePack = new Dictionary<string, string>();
    /// <summary>
    /// "None" guarantees that the first LoadLanguage call always loads.
    /// </summary>
    string m_eCurrentLanguage = "None";

    List<ILocalizable>          m_pszListeners         = new List<ILocalizable>();

    /// <summary>
    /// Private, so the only instance comes from Instance.
    /// </summary>
    LocalizationManager() 
    {
    }


    public static LocalizationManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new LocalizationManager();
            }
            return m_Instance;
        }
    }

//  Language Pack

	public void LoadLanguage(string newLanguage)
	{        
        // Requesting the current language again is a no-op, and no listener refresh happens.
        if(m_eCurrentLanguage != newLanguage)
		{
			m_LanguagePack.Clear();
			
			// For "de" this loads the TextAsset at Resources/Localization/de.
			TextAsset textAsset = Resources.Load<TextAsset>("Localization/" + newLanguage);
            LanguageData data;

			JSONObject convertJson = new JSONObject(textAsset.ToString(), false);
			data = (LanguageData)convertJson;

            // KeyList and ValueList are parallel arrays. For a duplicated key the first value
            // wins.
            for(int i=0; i<data.KeyList.Length; ++i)
	        {
                if(!m_LanguagePack.ContainsKey(data.KeyList[i]))
                {
		            m_LanguagePack.Add (data.KeyList[i], data.ValueList[i]);
                }
	        }
	        
			// Set before notifying, so listeners that read GetCurrentLanguage see the new code.
			m_eCurrentLanguage = newLanguage;

			foreach (ILocalizable listener in m_pszListeners) 
			{
				listener.Refresh();
			}
		}
    }

	public static string GetAndroidLanguage()
	{
		string localLanguage = string.Empty;
		string language = string.Empty;

		using (AndroidJavaClass general_class = new AndroidJavaClass ("java.util.Locale"))
		{
			using (AndroidJavaObject Locale_current = general_class.CallStatic<AndroidJavaObject> ("getDefault"))
			{
				string var = Locale_current.Call<string> ("getLanguage");
				language = var.ToString ().ToLower ();

				string countryCode = Locale_current.Call<string> ("getCountry");
				_countryCode = countryCode.ToString ().ToLower ();

				// For example, language "es" with country "MX" gives "es_mx", which is in the list
				// below and collapses to "es". A locale such as "fr_ca" is returned unchanged.
				localLanguage = language +"_"+_countryCode;

				string[] arrayLanguage = new string[] { "es_sr", "es_it", "es_ni", "es_sv", "es_mx", "es_pa", "es_pe", "es_ag","es_ve", "es_uy", "es_py", "es_ar", "es_bs", 
								"es_bb", "es_bz", "es_bo", "es_ky", "es_cl", "es_co", "es_cr", "es_dm", "es_do", "es_ec", 
								"es_gf", "es_gd", "es_gt", "es_gy", "es_hn" };
				foreach (string s in arrayLanguage) {
					if (localLanguage.Equals (s)) {
						localLanguage = "es";
						break;
					}
				}
			}
		}
		return localLanguage.ToLower();
	}

	public string GetSystemRegion()
	{
		string localLanguage = string.Empty;
		localLanguage = _countryCode;
		return localLanguage;
	}

	/// <summary>
	/// Returns true when the resolved code does not contain "en".
	/// </summary>
	public bool  LoadUsingSystemLanguage()
	{
		string language = "en";
			language = GetAndroidLanguage();
		SetLanguague (language);

		if (!language.Contains ("en")) {
			return true;
		} else {
			return false;
		}
	}

	void SetLanguague(string systemLan)
	{
		// Branches are substring tests checked in order, so the first match wins. For example,
		// "pt_br" selects Portuguese, and an unmatched code falls back to English.
		if (systemLan.ToLower ().Contains ("en")) {
			selectedLanguage_server = "English";
			LoadLanguage ("en");
		} else if (systemLan.ToLower ().Contains ("de")) {
			selectedLanguage_server = "German";
			LoadLanguage ("de");
		} else if (systemLan.ToLower ().Contains ("it")) {
			selectedLanguage_server = "Italian";
			LoadLanguage ("it");
		} else if (systemLan.ToLower ().Contains ("fr")) {
			selectedLanguage_server = "French";
			LoadLanguage ("fr");
		} else if (systemLan.ToLower ().Contains ("ru")) {
			selectedLanguage_server = "Russian";
			LoadLanguage ("ru");
		} else if (systemLan.ToLower ().Contains ("es")) {
			selectedLanguage_server = "Spanish";
			LoadLanguage ("es");	
		}
		else if (systemLan.ToLower ().Contains ("zh")) {
			selectedLanguage_server = "Chinese";
			LoadLanguage ("zh");	
		}
		else if (systemLan.ToLower ().Contains ("pt")) {
            selectedLanguage_server = "Portugese";
            LoadLanguage ("pt");	
		}
		else {
			selectedLanguage_server = "English";
			LoadLanguage ("en");
		}
	}
	//  Helper
    public string GetServerLanguage()
    {
        
        return selectedLanguage_server;
    }
	//  Language Pack
	public string GetText(string key)
    {
        // A missing key returns the key itself, so GetText("vs") yields "vs" before any pack is
        // loaded.
        string szText = string.Empty;

        if(m_LanguagePack.ContainsKey(key))
        {
            szText = m_LanguagePack[key];
        }
        else
        {
			szText = key;
        }

        return szText;
    }

//  Helper

    public string GetCurrentLanguage()
    {
        return m_eCurrentLanguage;
    }

	public void Subscribe(ILocalizable listener)
	{
		// Duplicate subscriptions are ignored, so each listener refreshes once per load.
		if(!m_pszListeners.Contains(listener))
		{
			m_pszListeners.Add(listener);
		}
	}

	public void UnSubscribe(ILocalizable listener)
	{
		if(m_pszListeners.Contains(listener))
		{
			int idx = m_pszListeners.FindIndex(pListener => pListener== listener);
			m_pszListeners.RemoveAt(idx);
		}
	}    
}
