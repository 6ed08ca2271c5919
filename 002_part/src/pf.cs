// A pair of a group pointer and the item it points to (ddCharacter's quest lookup).
public class pf<T1, T2>
{
	public T1 pointer;
	public T2 questEntry;

	public pf(T1 pointer, T2 questEntry)
	{
		this.pointer = pointer;
		this.questEntry = questEntry;
	}
}
