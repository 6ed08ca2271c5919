/// <summary>
/// One camp scene of a hunting region (an entry of Group_CampScene_&lt;region guid&gt;).
/// </summary>
public class CampScene
{
	public ViewableItem data;
	public Region region;

	public void Load(ViewableItem item, Region owner)
	{
		data = item;
		region = owner;
	}
}
