// A pair of a quest's data entry and the player's quest record (QuestManager's debug listing).
public class pc<T1, T2>
{
	public T1 entry;
	public T2 quest;

	public pc(T1 entry, T2 quest)
	{
		this.entry = entry;
		this.quest = quest;
	}
}
