/*
 * Sets the render queue on the materials of this object's renderer. On Awake, on Start and
 * whenever HideQueueDepth is set, the queue becomes 3000 plus hideQueueDepth. refreshRenderQueue
 * reapplies the last value stored in queueDepth.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {

	

    public int hideQueueDepth = 0;
    public int queueDepth = 0;

	protected void Awake() {
        // With hideQueueDepth 5 the queue becomes 3005, and queueDepth is overwritten with that
        // full value.
        setRenderQueue(3000 + hideQueueDepth);
	}

	// Use this for initialization
	protected void Start () {
        setRenderQueue(3000 + hideQueueDepth);	
	}

    public void refreshRenderQueue() {
        setRenderQueue(queueDepth);
    }

    public int HideQueueDepth
    {
        set
        {
            hideQueueDepth = value;
            setRenderQueue(3000+ hideQueueDepth);
        }
    }

    private void setRenderQueue(int depth)
    {
        queueDepth = depth;
        if (GetComponent<Renderer>() != null)
        {
            // Outside play mode the shared materials are cloned before their queue is changed, so
            // the material assets themselves stay untouched; null slots stay null in the new
            // array.
            if (!Application.isPlaying)
            {
                Material[] sharedMaterials = GetComponent<Renderer>().sharedMaterials;
                Material[] materials = new Material[sharedMaterials.Length];
                for (int i =0;i< sharedMaterials.Length;i++)
                {
                    if (sharedMaterials[i] != null)
                    {
                        Material m = Instantiate(sharedMaterials[i]) as Material;
                        m.renderQueue = depth;
                        materials[i] = m;
                    }
                }
                GetComponent<Renderer>().materials = materials;
            }
            else
            {
                Material[] materials = GetComponent<Renderer>().materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i] != null)
                        materials[i].renderQueue = depth;
                }
            }
        }

    }
}
