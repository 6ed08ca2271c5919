using System;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

/// <summary>
/// A building, decoration, expansion or path placed on the park grid. The scene object and the
/// placement info (toolData) are not saved; LayoutScript sets them when it spawns the object.
/// </summary>
[Serializable]
public class Decoration
{
	public string toolId;
	public string uniqueId;
	public Vector2 pos;			// grid position: x and z of the scene object's local position
	public int rot;				// quarter turns about Y
	public int modelIndex;
	public DecorationInfo toolData;
	public GameObject sceneObject;
	public GameObject gridGuide;

	ViewableItem _data;
	public ViewableItem data
	{
		get {
			if (_data == null || _data.ID != toolId)
				_data = GenericEditor.GetItem(toolId);
			return _data;
		}
	}

	public static implicit operator JSON(Decoration value)
	{
		JSON json = new JSON();
		json["toolId"] = value.toolId;
		json["uniqueId"] = value.uniqueId ?? string.Empty;
		json["x"] = value.pos.x.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		json["y"] = value.pos.y.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		json["rot"] = value.rot;
		json["modelIndex"] = value.modelIndex;
		return json;
	}

	public static explicit operator Decoration(JSON value)
	{
		Decoration d = new Decoration();
		d.toolId = value.ToString("toolId");
		d.uniqueId = value.ToString("uniqueId");
		d.pos = new Vector2(value.ToString("x").Float(), value.ToString("y").Float());
		d.rot = value.ToInt("rot");
		d.modelIndex = value.ToInt("modelIndex");
		return d;
	}

	public static string SerializeList(List<Decoration> list)
	{
		List<JSON> json_list = new List<JSON>();
		foreach (var item in list)
			json_list.Add(item);
		JSON json = new JSON();
		json["DecorationList"] = json_list.ToArray();
		return json.serialized;
	}

	public static List<Decoration> DeserializeList(string data)
	{
		JSON json = new JSON(){serialized=data};
		List<Decoration> list = new List<Decoration>();
		foreach (JSON entry in json.ToArray<JSON>("DecorationList"))
			list.Add((Decoration)entry);
		return list;
	}
}
