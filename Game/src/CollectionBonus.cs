/*
 * Round-trips timed bonuses through the JSON type. Each bonus becomes an object of three strings,
 * and a list becomes an array under "CollectionBonusList", which DeserializeList reads back
 * through the explicit cast.
 */
using System;
using System.Collections.Generic;
using WyrmTale;

/// <summary>
/// A timed bonus made by consuming a recipe (toolId is the bonus item, sourceItemId the recipe).
/// MainControlScript drops it once finishTime has passed.
/// </summary>
[Serializable]
public class CollectionBonus
{
	public string toolId;
	public string sourceItemId;
	public DateTime finishTime;

	public ViewableItem data
	{
		// Looked up again on every access; nothing is cached.
		get { return GenericEditor.GetItem(toolId); }
	}

	public static implicit operator JSON(CollectionBonus value)
	{
		JSON json = new JSON();
		json["toolId"] = value.toolId;
		json["sourceItemId"] = value.sourceItemId;
		// The tick count keeps full precision, but new DateTime(ticks) on reading gives
		// DateTimeKind.Unspecified, so the kind is not kept.
		json["finishTime"] = value.finishTime.Ticks.ToString();
		return json;
	}

	public static explicit operator CollectionBonus(JSON value)
	{
		return new CollectionBonus() {
			toolId = value.ToString("toolId"),
			sourceItemId = value.ToString("sourceItemId"),
			finishTime = new DateTime(long.Parse(value.ToString("finishTime")))
		};
	}

	public static string SerializeList(List<CollectionBonus> list)
	{
		List<JSON> json_list = new List<JSON>();
		foreach (var item in list)
			json_list.Add(item);
		JSON json = new JSON();
		// This key must match the one DeserializeList reads.
		json["CollectionBonusList"] = json_list.ToArray();
		return json.serialized;
	}

	public static List<CollectionBonus> DeserializeList(string data)
	{
		JSON json = new JSON(){serialized=data};
		List<CollectionBonus> list = new List<CollectionBonus>();
		foreach (JSON entry in json.ToArray<JSON>("CollectionBonusList"))
			list.Add((CollectionBonus)entry);
		return list;
	}
}
