/*
 * Holds one concession's saved state and converts it to and from the JSON type, either singly or
 * as a list wrapped under the "ConcessionDataList" key. Both timestamps are stored as tick counts
 * in strings and read back with long.Parse. The item looked up for toolId is cached in _data, and
 * the data property refreshes that cache when toolId changes. newConcessionData also adds every
 * record it builds to MainControlScript.Instance.concessionDatas, while records built from JSON
 * are not added there.
 */
using System;
using System.Collections.Generic;
using WyrmTale;
using JalleLix.SMQTypes;

[Serializable]
public class ConcessionData
{
	public string uniqueId;
	public int level;
	public string toolId;
	public bool underConstruction;
	public ConcessionScript sceneObject;
	public DateTime lastCollectTime;
	public DateTimeWrapper constructionFinishTime;
	
	ViewableItem _data;
	public ViewableItem data
	{
		get {
			// The lookup is repeated when the cache is empty or holds an item whose ID no longer
			// matches the current toolId.
			if (_data == null || _data.ID != toolId)
			{
				_data = GenericEditor.GetItem(toolId);
			}
			return _data;
		}
	}

	public static List<ConcessionData> ToList(JSON[] array)
	{
		List<ConcessionData> list = new List<ConcessionData>();
		for (int i = 0; i < array.Length; i++) {
			// Each element goes through the explicit JSON-to-ConcessionData conversion defined
			// below.
			list.Add((ConcessionData)array[i]);
		}
		return list;
	}
	public static string SerializeList(List<ConcessionData> list)
	{
		List<JSON> json_list = new List<JSON>();
		foreach (var item in list)
		{
			// Each item is turned into JSON by the implicit conversion operator below.
			json_list.Add(item);
		}
		JSON json = new JSON();
		json["ConcessionDataList"] = json_list.ToArray();
		return json.serialized;
	}
	public static List<ConcessionData> DeserializeList(string data)
	{
		JSON json = new JSON(){serialized=data};
		// This reads the same key that SerializeList writes, so the two methods round-trip.
		return ConcessionData.ToList(json.ToArray<JSON>("ConcessionDataList"));
	}
	public string Serialize()
	{
		return ((JSON)this).serialized;
	}
	public static ConcessionData Deserialize(string data)
	{
		return (ConcessionData)new JSON(){serialized=data};
	}
	public static ConcessionData newConcessionData(string uniqueId,string concessionType , ConcessionScript sceneObj = null)
	{
		ConcessionData concessionData = new ConcessionData ();
		concessionData.uniqueId = uniqueId;
		concessionData.level = 0;
		concessionData.lastCollectTime = InternetChecker.dateTimeNow;
		concessionData.constructionFinishTime =  new DateTimeWrapper(InternetChecker.dateTimeNow);
		concessionData.toolId = concessionType;
		concessionData.underConstruction = false;
		// This registers the record globally as a side effect, so each call adds one more entry to
		// that list.
		MainControlScript.Instance.concessionDatas.Add (concessionData);

		concessionData._data = GenericEditor.GetItem (concessionData.toolId);
		concessionData.sceneObject = sceneObj;
		return concessionData;
	}

	public static implicit operator JSON(ConcessionData value)
	{
		JSON json = new JSON();
		json["uniqueId"] = value.uniqueId;
		json["toolId"] = value.toolId;
		// sceneObject and the cached item are not written, so only these six fields survive
		// serialization.
		json["lastCollectTime"] = value.lastCollectTime.Ticks.ToString();
		json["constructionFinishTime"] = value.constructionFinishTime.time.Ticks.ToString();
		json["level"] = value.level;
		json["underConstruction"] = value.underConstruction;
		return json;
	}
	public static explicit operator ConcessionData(JSON value)
	{

		ConcessionData ss = new ConcessionData();
		ss.uniqueId = value.ToString("uniqueId");
		ss.toolId = value.ToString("toolId");
		// long.Parse throws if the stored text is not a whole number.
		ss.lastCollectTime = new DateTime(long.Parse(value.ToString("lastCollectTime")));
		ss.constructionFinishTime = new DateTimeWrapper(new DateTime(long.Parse(value.ToString("constructionFinishTime"))));
		ss.level = value.ToInt("level");
		ss.underConstruction = value.ToBoolean("underConstruction");
		// sceneObject is not restored and stays null after loading.
		ss._data = GenericEditor.GetItem (ss.toolId);

		return ss;
	}

}
