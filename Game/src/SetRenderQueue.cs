using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SetRenderQueue - Used to set renderqueue based on an array of indices
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField]
    protected List<int> m_queues = new List<int>();

    protected void Awake()
    {
        // An empty list falls back to queue 3000, which Unity uses for transparent geometry.
        if(m_queues.Count == 0)
		{
			//Make sure we have at least one 
			m_queues.Add(3000);
		}

        // renderer.materials gives per-renderer copies, so the shared materials keep their queue.
        Material[] materials = renderer.materials;
        while(m_queues.Count<materials.Length)
		{
			//If we have less entries in our que then we have materials
			m_queues.Add(m_queues[m_queues.Count-1]);
		}
		
        for(int i=0;i<materials.Length;++i)
		{
			materials[i].renderQueue = m_queues[i];
		}

        // Only needed once, so the component removes itself after Awake.
        Destroy(this);
    }
}
