/*
 * Builds the game's catalog from a JSON document read from the game info file. The explicit
 * conversion walks entityGroups, skips any group or entity whose status is "0", fills one typed
 * list per known group code through Filter and CreateEntity, and then copies masterValues.
 * GetString and GetInt supply defaults for absent keys. The class also holds an in-memory
 * inventory of owned packs and two filters that pick trade lists for a user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameDataModel
{
	public List<Collections> collections;

	public List<Teams> teams;

	public List<Packs> packs;

	public List<PackTypes> packTypes;

	public List<FieldPositions> fieldPositions;

	public List<PurchaseTypes> purchaseTypes;

	public List<Banners> banners;

	public MasterValues masterValues;

	//this will be updating when user buy new packs
	public Inventory inventory = new Inventory();

	public static implicit operator JSONObject(GameDataModel Rhs)
	{
		JSONObject jsonObject = new JSONObject();
		return jsonObject;
	}

	//convert JSON -> C# Object
	public static explicit operator GameDataModel(JSONObject Rhs)
	{
		GameDataModel gameDataModel = new GameDataModel();

		List<JSONObject> entityGroups = Rhs["entityGroups"].list;
		int entityGroupCount = entityGroups.Count;

		JSONObject entityGroup = null;

		string categoryCode = string.Empty;
		string categoryName = string.Empty;

		for (int i = 0; i < entityGroupCount; i++)
		{
			entityGroup = entityGroups[i];

			categoryCode = GetString(entityGroup, "code");

			categoryName = GetString(entityGroup, "name");



			// A status of "0" hides the group; a missing status reads as an empty string, so the
			// group is kept.
			if (GetString(entityGroup, "status") == "0")
			{
				continue;
			}

			if (categoryCode != null)
			{
				// Each known code fills one list, and codes not listed are ignored. A second group
				// with the same code replaces the list the first one built, and lists whose group
				// never appears stay null.
				switch (categoryCode)
				{
					case "oc1":
						gameDataModel.collections = Filter<Collections>(entityGroup, categoryCode, categoryName);
						break;
					case "oc2":
						gameDataModel.teams = Filter<Teams>(entityGroup, categoryCode, categoryName);
						break;
					case "oc3":
						gameDataModel.packs = Filter<Packs>(entityGroup, categoryCode, categoryName);
						break;
					case "oc4":
						gameDataModel.packTypes = Filter<PackTypes>(entityGroup, categoryCode, categoryName);
						break;
					case "oc6":
						gameDataModel.fieldPositions = Filter<FieldPositions>(entityGroup, categoryCode, categoryName);
						break;
					case "oc7":
						gameDataModel.purchaseTypes = Filter<PurchaseTypes>(entityGroup, categoryCode, categoryName);
						break;
					case "oc8":
						gameDataModel.banners = Filter<Banners>(entityGroup, categoryCode, categoryName);
						break;
				}
			}

		}
		gameDataModel.masterValues = new MasterValues();
		JSONObject masterValues = Rhs["masterValues"];

		// Only tradeServerName has its own fallback when the key is absent; the other strings fall
		// back to an empty string.
		gameDataModel.masterValues.tradeServerName = GetString(masterValues, "tradeServerName", "YOUR_TRADE_SERVER_NAME");
		// Any value other than "0" turns the flag on, including the empty string returned for a
		// missing key.
		gameDataModel.masterValues.enableServerDown = GetString(masterValues, "enableServerDown") == "0" ? false : true;
		gameDataModel.masterValues.forceUpdateMsg = GetString(masterValues, "forceUpdateMsg");
		gameDataModel.masterValues.serverDownMsg = GetString(masterValues, "serverDownMsg");
		gameDataModel.masterValues.serverDownTitle = GetString(masterValues, "serverDownTitle");
		gameDataModel.masterValues.supportedVersions = GetString(masterValues, "supportedVersions");
		return gameDataModel;
	}

	/// <summary>
	/// Turns one group's entities into objects of type T, which must derive from Entity or the cast
	/// below throws InvalidCastException. Each object gets the group's code and name plus its own
	/// common fields, and then CreateEntity adds type-specific ones.
	/// </summary>
	private static List<T> Filter<T>(JSONObject entityGroup, string categoryCode, string categoryName)
	{
		List<JSONObject> entities = entityGroup["entities"].list;
		int entityCount = entities.Count;
		JSONObject entity = null;
		List<T> list = new List<T>();
		for (int i = 0; i < entityCount; i++)
		{
			entity = entities[i];

			if (GetString(entity, "status") == "0")
			{
				continue;
			}

			// Needs a public parameterless constructor on T; each catalog type passed in has the
			// implicit default one.
			T t = Activator.CreateInstance<T>();

			var ent = ((Entity)(object)t);
			ent.categoryCode = categoryCode;
			ent.categoryName = categoryName;
			ent.code = GetString(entity, "code");
			ent.name = GetString(entity, "name");
			ent.label = GetString(entity, "label");
			ent.description = GetString(entity, "description");
			List<JSONObject> imagePaths = entity["imagePaths"].list;
			int imageCount = imagePaths.Count;
			ent.imagePaths = new List<string>();
			for (int j = 0; j < imageCount; j++)
			{
				// Replaces each backslash-slash pair with a plain slash, so the path text
				// images\/a.png becomes images/a.png.
				ent.imagePaths.Add(imagePaths[j].str.Replace("\\/", "/"));
			}
			CreateEntity(t, entity);
			list.Add(t);
		}
		return list;
	}

	/// <summary>
	/// Adds fields according to the category code that Filter already set. Code oc3 gets the pack
	/// purchase fields, oc9 gets the same plus rewardType and rewardValue, and any other code
	/// returns the object unchanged. The as-casts expect those codes to come only with Packs.
	/// </summary>
	private static T CreateEntity<T>(T genericEntity, JSONObject entity)
	{
		string code = ((Entity)(object)genericEntity).categoryCode;
		if (code != null)
		{
			switch(code)
			{
				case "oc3":
					Packs pack = (object)genericEntity as Packs;
					pack.collectionId = GetString(entity, "collectionId");
					pack.noOfCards = GetInt(entity, "noOfCards");
					pack.purchaseType = GetString(entity, "purchaseType");
					pack.productId = GetString(entity, "productId");
					pack.purchaseValue = GetInt(entity, "purchaseValue");
					break;

				case "oc9":
					Packs pack1 = (object)genericEntity as Packs;
					pack1.collectionId = GetString(entity, "collectionId");
					pack1.noOfCards = GetInt(entity, "noOfCards");
					pack1.purchaseType = GetString(entity, "purchaseType");
					pack1.productId = GetString(entity, "productId");
					pack1.purchaseValue = GetInt(entity, "purchaseValue");
					pack1.rewardType = GetString(entity, "rewardType");
					pack1.rewardValue = GetInt(entity, "rewardValue");
					break;
			}
		}
		
		
		return genericEntity;
	}

	/// <summary>
	/// Returns the key's str when the key exists and the default otherwise, so callers cannot tell
	/// an absent key from one holding the default.
	/// </summary>
	private static string GetString(JSONObject entity, string key, string defaultValue = "")
	{
		if (entity[key] != null)
		{
			defaultValue = entity[key].str;
		}
		return defaultValue;
	}

	/// <summary>
	/// Convert.ToInt32 on a string returns 0 for null and throws FormatException for text that is
	/// not a whole number, so "12" gives 12 and an absent key gives the default.
	/// </summary>
	private static int GetInt(JSONObject entity, string key, int defaultValue = 0)
	{
		if (entity[key] != null)
		{
			defaultValue = Convert.ToInt32(entity[key].str);
		}
		return defaultValue;
	}

	/// <summary>
	/// bool.Parse accepts only true or false in any letter case and throws FormatException for
	/// anything else, such as "1".
	/// </summary>
	private static bool GetBoolean(JSONObject entity, string key, bool defaultValue = false)
	{
		if (entity[key] != null)
		{
			defaultValue = bool.Parse(entity[key].str);
		}
		return defaultValue;
	}

	//Public Functions 
	public List<Packs> GetPacks()
	{
		return packs;
	}

	public List<Collections> GetCollections()
	{
		return collections;
	}

	public Inventory GetInventory()
	{
		return inventory;
	}

	/// <summary>
	/// Appends without checking for duplicates, so the same pack can appear more than once.
	/// </summary>
	public void AddPackToInventory(Packs pack)
	{
		inventory.packs.Add(pack);
	}

	public List<Packs> GetInventoryPacks()
	{
		return inventory.packs;
	}

	/// <summary>
	/// Loads the text stored at AppConfig's game info path through FileEncryptor, parses it as JSON
	/// and runs it through the explicit conversion above.
	/// </summary>
	public static GameDataModel Read()
	{
		var data = FileEncryptor.Read(AppConfig.Instance.GameInfoPath);
		JSONObject gameInfoJsonObject = new JSONObject(data, false);
		GameDataModel gameInfoObject = (GameDataModel)gameInfoJsonObject;
		return gameInfoObject;
	}

	public void Write()
	{
	}


	/// <summary>
	/// Keeps the trades that involve the user: a direct trade whose first bid is theirs, one where
	/// IsMyBidAvailable finds their bid, or one they created. FindAll returns a new list, which is
	/// empty when nothing matches.
	/// </summary>
	public List<TradeResponse> GetAlerts(List<TradeResponse> tradeModels, string username)
	{
		List<TradeResponse> alertTradeModels = null;
		alertTradeModels = tradeModels.FindAll((obj) =>
		{
			bool myredirectbid = obj.TradeType == ETradeType.Direct && obj.Bids.Count > 0 && string.Equals(obj.Bids[0].user_info.user_id, username);


			bool wondirectbid = obj.IsMyBidAvailable(username);


			bool myowntrade = string.Equals(obj.TradeUser.user_id, username);

			return myredirectbid || wondirectbid || myowntrade;
		});

		return alertTradeModels;
	}

	/// <summary>
	/// Unlike GetAlerts, this includes open trades by anyone, and every kept trade must also have
	/// RemainingTime above zero. The first-bid check here reads the bid's user_id directly.
	/// </summary>
	public List<TradeResponse> GetAllTrades(List<TradeResponse> tradeModels, string username)
	{
		List<TradeResponse> allTradeModels = null;

		allTradeModels = tradeModels.FindAll((obj) =>
		{
			bool myredirectbid = obj.TradeType == ETradeType.Direct && obj.Bids.Count > 0 && string.Equals(obj.Bids[0].user_id, username);

			bool openTrades = obj.TradeType == ETradeType.Open;


			bool myOwnTrade = string.Equals(obj.TradeUser.user_id, username);
			return (myredirectbid || openTrades || myOwnTrade) && (obj.RemainingTime > 0);
		});

		return allTradeModels;
	}
}

/// <summary>
/// Base of every catalog type; Filter fills its fields, and ToString prints only name and code.
/// </summary>
[Serializable]
public class Entity
{
	public string label;

	public string name;

	public string code;

	public string status;

	public string categoryCode;

	public string categoryName;

	public string description;

	public List<string> imagePaths;

	public override string ToString()
	{
		return string.Format("name: {0}, code: {1}", name, code);
	}
}

[Serializable]
public class FieldPositions : Entity
{

}

[Serializable]
public class PurchaseTypes : Entity
{

}

[Serializable]
public class Collections : Entity
{

}

/// <summary>
/// Its packs list starts empty, so AddPackToInventory can append right away.
/// </summary>
[Serializable]
public class Inventory : Entity
{
	public List<Packs> packs = new List<Packs>();
}

[Serializable]
public class Teams : Entity
{

}

/// <summary>
/// CreateEntity does not read noOfCoins, and it fills the reward fields only for category oc9.
/// </summary>
[Serializable]
public class Packs : Entity
{
    public string collectionId;
    public int noOfCards;
	public int noOfCoins;
    public string purchaseType;
    public string productId;
    public int purchaseValue;

	public string rewardType;
	public int rewardValue;
}

[Serializable]
public class PackTypes : Entity
{

}

[Serializable]
public class Banners : Entity
{

}

[Serializable]
public class MasterValues
{
    public string tradeServerName;
    public string supportedVersions;
    public bool enableServerDown;
    public string serverDownTitle;
    public string serverDownMsg;
    public string forceUpdateMsg;
}
