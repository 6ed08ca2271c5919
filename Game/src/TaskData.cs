/*
 * Holds one character's timed task on a tool item and round-trips it through WyrmTale JSON. The
 * data, charData and ddChar properties look up and cache related objects, and look them up again
 * when the stored ID changes. The implicit JSON operator and the explicit TaskData cast underlie
 * every serialize and deserialize helper here. They carry only six fields, so the prefab,
 * decoration, reward UI data and TotalMinutesForTask are not persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WyrmTale;

[Serializable]
public class TaskData
{
	public const string decorationTransformNamePrefixForTaskAction = "TaskLocation-";

	public string uniqueId;

	public string charID;

	public string toolId;

	public bool inProgress;

	public DateTime timeStarted;

	public DateTimeWrapper finishTime;

	public float TotalMinutesForTask;

	internal GameObject spawnedPrefab;

	internal SerializableSortedStrings prefabParameters;

	internal Decoration attachedToDecoration;

	internal List<SerializableSortedStrings> rewardsGivenUiData = new List<SerializableSortedStrings>();

	private ViewableItem _data;

	private ViewableItem _charData;

	private ddCharacter _ddChar;

	/// <summary>
	/// Fetches again from GenericEditor when nothing is cached or when toolId has changed since the
	/// last lookup.
	/// </summary>
	public ViewableItem data
	{
		get
		{
			if (_data == null || _data.ID != toolId)
			{
				_data = GenericEditor.GetItem(toolId);
			}
			return _data;
		}
	}

	public ViewableItem charData
	{
		get
		{
			if (_charData == null || _charData.ID != charID)
			{
				_charData = GenericEditor.GetItem(charID);
			}
			return _charData;
		}
	}

	/// <summary>
	/// While no park scene controller exists, returns the cached value, which may be null or stale.
	/// Otherwise searches ddCharacters for the first entry whose ID matches charID, and yields null
	/// if none does.
	/// </summary>
	public ddCharacter ddChar
	{
		get
		{
			if (MainControlScript.parkSceneController != null && (_ddChar == null || _ddChar.data.ID != charID))
			{
				_ddChar = MainControlScript.parkSceneController.ddCharacters.Where((ddCharacter entry) => entry.data.ID == charID).FirstOrDefault();
			}
			return _ddChar;
		}
	}

	public static List<TaskData> ToList(JSON[] array)
	{
		List<TaskData> list = new List<TaskData>(array.Length);
		for (int i = 0; i < array.Length; i++)
		{
			list.Add((TaskData)array[i]);
		}
		return list;
	}

	/// <summary>
	/// Wraps every task under the single key TaskDataList, the same key DeserializeList reads back.
	/// </summary>
	public static string SerializeList(List<TaskData> list)
	{
		List<JSON> list2 = new List<JSON>(list.Count);
		foreach (TaskData item in list)
		{
			list2.Add(item);
		}
		JSON jSON = new JSON();
		jSON["TaskDataList"] = list2.ToArray();
		return jSON.serialized;
	}

	public static List<TaskData> DeserializeList(string data)
	{
		JSON jSON = new JSON
		{
			serialized = data
		};
		return ToList(jSON.ToArray<JSON>("TaskDataList"));
	}

	public string Serialize()
	{
		return ((JSON)this).serialized;
	}

	public static TaskData Deserialize(string data)
	{
		return (TaskData)new JSON
		{
			serialized = data
		};
	}

	public static implicit operator JSON(TaskData value)
	{
		JSON jSON = new JSON();
		jSON["uniqueId"] = value.uniqueId;
		jSON["toolId"] = value.toolId;
		jSON["charID"] = value.charID;
		// Dates are stored as tick counts in strings and rebuilt with new DateTime(ticks), so
		// DateTimeKind is not preserved. finishTime must be non-null here.
		jSON["timeStarted"] = value.timeStarted.Ticks.ToString();
		jSON["finishTime"] = value.finishTime.time.Ticks.ToString();
		jSON["inProgress"] = value.inProgress;
		return jSON;
	}

	public static explicit operator TaskData(JSON value)
	{
		TaskData taskData = new TaskData();
		taskData.uniqueId = value.ToString("uniqueId");
		taskData.toolId = value.ToString("toolId");
		taskData.charID = value.ToString("charID");
		taskData.timeStarted = new DateTime(long.Parse(value.ToString("timeStarted")));
		taskData.finishTime = new DateTimeWrapper(new DateTime(long.Parse(value.ToString("finishTime"))));
		taskData.inProgress = value.ToBoolean("inProgress");
		return taskData;
	}
}
