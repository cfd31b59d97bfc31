/*
 * Deactivates its GameObject after at least minDelayBeforeCheck seconds, once every particle
 * system found under it has stopped and, when an SPFXInstance sits on the same object, its
 * PlayEnded flag is also true; the timer is reset to zero at that moment.
 */
using UnityEngine;

[AddComponentMenu("Tools/ParticleAutoDisable")]
public class ParticleAutoDisable : MonoBehaviour
{
	public float minDelayBeforeCheck;

	private float timer;

    ParticleSystem[] particleSys;

    SPFX.SPFXInstance spfxInstance;

    void Awake()
    {
        spfxInstance = GetComponent<SPFX.SPFXInstance>();
        // Gathered once, including systems on this object itself, so particle systems added later
        // are never checked.
        particleSys = GetComponentsInChildren<ParticleSystem>();
    }

    void Update()
	{
		// Only check once the minimum delay has elapsed.
		timer += Time.deltaTime;
		if (timer >= minDelayBeforeCheck)
		{
            bool isParticleEnded = true;
            if (particleSys != null)
            {
                for (int i = 0; i < particleSys.Length; i++)
                {
                    // Passing false checks only this system, since its child systems are already
                    // entries of the array.
                    if (particleSys[i].IsAlive(false))
                    {
                        isParticleEnded = false;
                        break;
                    }
                }
            }

            if (isParticleEnded && spfxInstance != null)
            {
                isParticleEnded = spfxInstance.PlayEnded;
            }

			if(isParticleEnded)
			{
				timer = 0.0f;
				gameObject.SetActive(false);
			}
		}
	}
}
