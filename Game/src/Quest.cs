/*
 * Tracks one quest's progress for one character: its state, when it was accepted and completed,
 * which objectives are done and how far counted objectives have got. Objective definitions and
 * display text are looked up by ID through GenericEditor and rebuilt after loading, while only
 * IDs, state, times and progress go into JSON. Progress flows from TryIncrementObjective or the
 * load-time UpdateAllObjectivesComplete into CompleteObjective. CompleteObjective hands the quest
 * to QuestManager once every objective is done, raises QuestManager.OnObjectiveMet and saves.
 * Acceptance, completion and quest-level prerequisites are delegated to QuestManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using WyrmTale;
using System;

[System.Serializable]
public class Quest
{
    /// <summary>
    /// Number of prerequisite slots read per objective, as the keys Prerequisite0 to Prerequisite2.
    /// </summary>
    public const int maxObjectivePrerequisites = 3;

    public string name;
    public string characterID; // JSON
    public string questID; // JSON
    public QuestState state = QuestState.hidden;

    public System.DateTime timeAccepted;
    public System.DateTime timeCompleted;

	/// <summary>
	/// Comma-separated IDs of completed objectives, e.g. "ObjA,ObjB". Lookups match whole IDs
	/// between the commas.
	/// </summary>
	public string objectivesCompleted = string.Empty; // JSON
	/// <summary>
	/// Running counts per objective, keyed by objective ID; TryIncrementObjective adds to them and
	/// compares the total with the objective's "Amount".
	/// </summary>
	public SerializableSortedStrings objectivesAmount = new SerializableSortedStrings(new string[0]); // JSON

    /// <summary>
    /// Loaded from the group "Group_Objectives_" + questID by InitNameAndToolData and never written
    /// to JSON; CompleteObjective needs it set.
    /// </summary>
    [System.NonSerialized]
    public List<ViewableItem> objectives;

    /// <summary>
    /// Used by the JSON conversion, which fills the fields and then calls InitNameAndToolData
    /// itself.
    /// </summary>
    public Quest()
    {
    }

    public Quest(string CharacterID, string QuestID)
    {
        characterID = CharacterID;
        questID = QuestID;
        InitNameAndToolData(false);
    }

    #region data org

    ViewableItem _data;
    /// <summary>
    /// Cached lookup that fetches again when questID no longer matches, so a reassigned ID is
    /// picked up on the next read.
    /// </summary>
    public ViewableItem data { get { if (_data == null || _data.ID != questID) _data = GenericEditor.GetItem(questID); return _data; } }

    ViewableItem _charData;
    public ViewableItem charData { get { if (_charData == null || _charData.ID != characterID) _charData = GenericEditor.GetItem(characterID); return _charData; } }

    ddCharacter _ddChar;
    public ddCharacter ddChar
    {
        get
        {
            // Without a park scene controller no lookup happens, and whatever was cached before is
            // returned, possibly null.
            if (MainControlScript.parkSceneController)
            {
                if (_ddChar == null || _ddChar.data.ID != characterID)
                    _ddChar = MainControlScript.parkSceneController.ddCharacters.Where(entry => entry.data.ID == characterID).FirstOrDefault();
            }
            
            return _ddChar;
        }
    }

    public void InitNameAndToolData(bool ignoreInvalidCharData = false)
    {
        objectives = GenericEditor.GetGroup("Group_Objectives_" + questID);

        // with char
        if (charData != null && data != null)
            this.name = charData["Display Name"] + " - " + data["Display Name"];
        else
        {
            // without char
            if (data != null)
                this.name = data["Display Name"];
            // The error fires whenever either item is missing, including the case where only the
            // quest item resolves and the name falls back to its display name alone.
            if (!ignoreInvalidCharData)
                Debug.LogError(System.String.Format("invalid quest data. charID = {0},  questID = {1}", characterID, questID));
        }
    }
    #endregion

    #region general

    public QuestState GetState() { return state; }

    public void SetState(QuestState state)
    {
        if (QuestManager.debug)
            Debug.Log(String.Format(Time.realtimeSinceStartup + "\t[Quest.SetState] '{0}'s '{1}' state = {2}",
                GenericEditor.GetItem(characterID)["Display Name"], data["Display Name"], state));
        this.state = state;

        // Only the available state flags the character UI, and only through the cached field, so a
        // character never fetched through ddChar is not refreshed here.
        if (state == QuestState.available)
        {
            if (_ddChar)
                _ddChar.refreshUiFlag = true;
        }
    }

    public bool PrerequisitesCompleted()
    {
        return QuestManager.PrerequisitesCompleted(questID);
    }

    public void AcceptQuest()
    {
        QuestManager.AcceptQuest(this);
    }

    public void CompleteQuest()
    {
        QuestManager.CompleteQuest(this);
    }
    #endregion

    #region objective org

    /// <summary>
    /// Returns a list of the prerequisites for this objective or null if none are found
    /// </summary>
    /// <param name="objective"></param>
    /// <returns></returns>
    public List<ViewableItem> GetObjectivePrerequisites(ViewableItem objective)
    {
        List<ViewableItem> items = null;

        // Example: Prerequisite0 = "ObjA", Prerequisite1 empty, Prerequisite2 = "ObjB" gives a
        // list of ObjA and ObjB; an unknown ID or the objective's own ID is logged and skipped.
        for (int i = 0; i < maxObjectivePrerequisites; i++)
        {
            if (!String.IsNullOrEmpty(objective["Prerequisite" + i]))
            {
                var tmpItem = GenericEditor.GetItem(objective["Prerequisite" + i]);
                if (tmpItem != null)
                {
                    if (tmpItem.ID != objective.ID)
                    {
                        if (items == null) items = new List<ViewableItem>(maxObjectivePrerequisites);
                        items.Add(tmpItem);
                    }
                    else
                        Debug.LogError(String.Format("The objective {0} on quest {1} has 'Prerequisite {2}' set to itself", objective["Display Name"], name, i));
                }
                else
                    Debug.LogError(String.Format("The objective {0} on quest {1} has an invalid item in 'Prerequisite {2}'", objective["Display Name"], name, i));
            }
        }

        // Null rather than an empty list when no slot yields a valid item.
        return items;
    }

    public bool PrerequisitesCompletedForObjective(ViewableItem objective)
    {
        List<ViewableItem> items = GetObjectivePrerequisites(objective);
        // A null list means there are no prerequisites, so the objective counts as unlocked.
        if (items != null)
        {
            foreach (ViewableItem item in items)
            {
                if (!IsObjectiveCompleted(item.ID))
                    return false;
            }
        }

        return true;
    }

    public bool IsObjectiveCompleted(string id)
    {
        // Whole-token match: with "ObjA,ObjB", "ObjA" is found but "Obj" is not.
        return objectivesCompleted.Split(',').Contains(id);
    }

    public bool TryIncrementObjective(ViewableItem objective, int amount = 1)
    {
        // Returns true whenever the amount was added, even if the target is not reached yet;
        // returns false when the objective is already done or its prerequisites are not.
        bool alreadyComplete = IsObjectiveCompleted(objective.ID);
        if (!alreadyComplete)
        {
            bool prereqComplete = PrerequisitesCompletedForObjective(objective);
            if (prereqComplete)
            {
                objectivesAmount.Increment(objective.ID, amount);
                // Example: "Amount" 3, count at 2 and amount 1 gives 3, which meets the target and
                // completes the objective.
                if (objectivesAmount[objective.ID].Int() >= objective["Amount"].Int())
                    CompleteObjective(objective);

                return true;
            }
        }

        return false;
    }

    public void CompleteObjective(ViewableItem objective)
    {
        // There is no duplicate check here; callers test IsObjectiveCompleted first, so each ID is
        // appended once.
        objectivesCompleted += (objectivesCompleted.Length == 0 ? string.Empty : ",") + objective.ID;

        // Quest completion is handed to QuestManager before OnObjectiveMet fires, and Save runs
        // after both so it sees the appended ID.
        if (objectives.All(entry => IsObjectiveCompleted(entry.ID)))
        {
            CompleteQuest();
        }

        if (QuestManager.OnObjectiveMet != null)
            QuestManager.OnObjectiveMet(this, objective);

        MainControlScript.Save();
    }

    /// <summary>
    /// used for on load check to see if quest is unlocked
    /// </summary>
    /// <returns></returns>
    public bool UpdateAllObjectivesComplete()
    {
        if (objectives == null) return false;

        bool objUpdated = false;

        // Single pass in list order: if objective B requires A and A comes earlier, both can
        // complete here because the string is updated as it goes; if A comes later, B waits for a
        // later call.
        foreach (ViewableItem objective in objectives)
        {
            bool alreadyComplete = IsObjectiveCompleted(objective.ID);
            if (!alreadyComplete)
            {
                bool prereqComplete = PrerequisitesCompletedForObjective(objective);
                // Completes objectives whose condition QuestManager can judge from the current
                // game state, and each completion saves on its own.
                if (prereqComplete && QuestManager.IsStaticObjectiveMet(objective))
                {
                    CompleteObjective(objective);
                    objUpdated = true;
                }
            }
        }

        return objUpdated;
    }
    #endregion

    #region serialize

    public static List<Quest> ToList(JSON[] array)
    {
        var list = new List<Quest>(array.Length);

        for (int i = 0; i < array.Length; i++)
            list.Add((Quest)array[i]);

        return list;
    }

    public static string SerializeList(List<Quest> list)
    {
        var items = new List<JSON>(list.Count);

        foreach (var entry in list)
            items.Add(entry);

        JSON json = new JSON();
        // The list is wrapped under the "QuestList" key that DeserializeList reads back.
        json["QuestList"] = items.ToArray();

        return json.serialized;
    }

    public static List<Quest> DeserializeList(string data)
    {
        return ToList(new JSON() { serialized = data }.ToArray<JSON>("QuestList"));
    }

    public string Serialize() { return ((JSON)this).serialized; }
    public static Quest Deserialize(string data) { return (Quest)new JSON() { serialized = data }; }

    public static implicit operator bool(Quest handle)
    {
        // Reference comparison against null, which lets callers write if (quest).
        return !(handle == null);
    }

    public static implicit operator JSON(Quest value)
    {
        JSON json = new JSON();
        json["characterID"] = value.characterID;
        json["questID"] = value.questID;
        json["State"] = value.state.ToString();
        // Dates are stored as tick counts in strings and parsed back with long.Parse.
        json["timeAccepted"] = value.timeAccepted.Ticks.ToString();
        json["timeCompleted"] = value.timeCompleted.Ticks.ToString();
        json["objectivesCompleted"] = value.objectivesCompleted;
        json["objectivesAmount"] = value.objectivesAmount.ToNetString();
        return json;
    }

    public static explicit operator Quest(JSON value)
    {
        Quest quest = new Quest();
        quest.characterID = value.ToString("characterID");
        quest.questID = value.ToString("questID");
        quest.objectivesCompleted = value.ToString("objectivesCompleted");
        quest.objectivesAmount = SerializableSortedStrings.ParseNetString(value.ToString("objectivesAmount"));

        string state = value.ToString("State");
        // A missing state falls back to hidden; an unknown name makes Enum.Parse throw.
        if (!String.IsNullOrEmpty(state))
            quest.state = (QuestState)System.Enum.Parse(typeof(QuestState), state);
        else
            quest.state = QuestState.hidden;

        // A missing time leaves the DateTime default.
        if (!String.IsNullOrEmpty(value.ToString("timeAccepted")))
            quest.timeAccepted = new DateTime(long.Parse(value.ToString("timeAccepted")));

        if (!String.IsNullOrEmpty(value.ToString("timeCompleted")))
            quest.timeCompleted = new DateTime(long.Parse(value.ToString("timeCompleted")));

        // Rebuilds name and objectives, which are not part of the JSON.
        quest.InitNameAndToolData();

        return quest;
    }
    #endregion
}
