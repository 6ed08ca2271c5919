using UnityEngine;

// The pause screen's row for one mission objective: greyed out unless the objective is complete.
public class ObjectiveDisplay
{
	public MissionObjective objective;
	public Transform root;

	public void GrayOutBasedOn_success()
	{
		if (root == null)
			return;
		Color c = (objective != null && objective.state == MissionObjective.State.complete) ? Color.white : Color.grey;
		foreach (tk2dSprite s in root.GetComponentsInChildren<tk2dSprite>(true))
			s.color = c;
		foreach (tk2dTextMesh t in root.GetComponentsInChildren<tk2dTextMesh>(true))
		{
			t.color = c;
			t.Commit();
		}
	}
}
