using UnityEngine;

namespace LoG
{
    public class ParticleSystemManager
    {
	    /// <summary>
	    /// Every particle system in the spawned hierarchy, including inactive ones, destroys its
	    /// GameObject when it stops.
	    /// </summary>
	    public ParticleSystem PlayEffect( ParticleSystem prefab, Transform transform, bool maintainRotationOffset = false, bool followTransform = true)
	    {
            ParticleSystem ps;
		    if (followTransform)
		    {
			    ps = Object.Instantiate(prefab, transform, false);
		    }
		    else
                {
			    ps = Object.Instantiate( prefab );

			    Transform t = ps.transform;
			    // Without a parent, the prefab's own position acts as an offset from the target.
			    t.position		+= transform.position;
			    t.rotation		= transform.rotation;
			    t.localScale	= transform.localScale;
		    }

            if (maintainRotationOffset && !followTransform)
            {
                // Adds the prefab's authored rotation on top of the target's rotation; a copy
                // parented to the target already holds it as its local rotation.
                ps.transform.Rotate(prefab.transform.rotation.eulerAngles);
            }

            ParticleSystem[] systems = ps.GetComponentsInChildren<ParticleSystem>(true);

            foreach (ParticleSystem system in systems)
            {
                ParticleSystem.MainModule main = system.main;
                main.stopAction = ParticleSystemStopAction.Destroy;
            }
		    
		
		    return ps;
	    }
    }
}
