/*
 * Shows dust and skidmark effects for the WheelCollider on the same object. Awake fetches the
 * collider. Start creates an "Effects" object under the car that CarSelector reports as active and
 * caches the road mesh. When DustEffect is on, it also builds one stopped dust particle system
 * from a resource prefab. Every frame the ground hit decides the effects: dust plays only off the
 * road at 30 rpm or more in either direction, and skidmarks are stopped. A stopped trail is moved
 * under the active track and forgotten, so a later start would create a fresh one.
 */
using UnityEngine;

public class WheelEffects : MonoBehaviour 
{  
	/// <summary>
	/// Set in Awake, which Unity runs before Start, so the null check in Start sees the collider.
	/// </summary>
	WheelCollider wheel;

    public bool DustEffect;
    public bool SkidmarkEffect;

    TrailRenderer trailRenderer;
    /// <summary>
    /// Stays null when DustEffect is off or no collider was found; playDustEffect checks for this.
    /// </summary>
    ParticleSystem particleSystem;

    /// <summary>
    /// Holds the current skidmark container; null means no trail is running.
    /// </summary>
    GameObject trail;

    GameObject effectsParent;
    GameObject roadMesh;

    void Start() 
    {
        // The new object is made at the scene root, then parented to the active car and moved to
        // the car's origin.
        effectsParent = new GameObject();
        effectsParent.name = "Effects";
        effectsParent.transform.parent = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCar().transform;
        effectsParent.transform.position = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCar().transform.position;
        roadMesh = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().getRoadMesh();

        if (wheel != null) 
        {
            Vector3 position = wheel.transform.position;
            if (DustEffect)
            {
                particleSystem = setupDustParticleSystem(position, "DustEffect", effectsParent);
            }
        }  
	}

    void Awake() 
    {
        wheel = GetComponent<WheelCollider>();
    }

    ParticleSystem setupDustParticleSystem(Vector3 position, string name, GameObject parent) 
    {
        // Only the height is forced to 0.08 in world space, and the wheel's x and z are kept; the
        // caller's Vector3 is a copy and stays unchanged.
        position.y = 0.08f;
            
        GameObject particleEffect = (GameObject)Instantiate(Resources.Load("Prefabs/DustParticleSystem"));
        particleEffect.transform.position = position;
        particleEffect.transform.parent = parent.transform;
        particleEffect.name = name;
        ParticleSystem particles = particleEffect.GetComponent<ParticleSystem>();

        // The system is stopped so that it plays only when checkWheelCollision asks for it.
        if (particles.isPlaying) 
        {
            particles.Stop();
        }

        return particles;
    }

    GameObject createTrail(Vector3 position, string name, GameObject parent) 
    {
        // The trail starts 0.13 below and 0.05 along world X from the wheel.
        position.y -= 0.13f;
        position.x += 0.05f;

        GameObject trailContainer = (GameObject)Instantiate(Resources.Load("Prefabs/SkidmarkRenderer"));
        trailContainer.transform.position = position;
        trailContainer.transform.parent = parent.transform;
        trailContainer.name = name;
        TrailRenderer trail = trailContainer.GetComponent<TrailRenderer>();
        trail.enabled = true;

        return trailContainer;
    }

    void dropTrail(GameObject trailContainer) 
    {
        if (trailContainer != null) 
        {
            // Reparenting to the active track leaves the mark where it was laid as the car drives
            // on; the name suffix tells it apart from a live trail.
            trailContainer.transform.parent = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().getActiveTrack().transform;
            trailContainer.name += " Dropped";
        }
    }

    void Update() 
    {
        // Runs per rendered frame rather than per physics step, so effects follow what is drawn.
        checkWheelCollision();
    }

    void checkWheelCollision() 
    {
        WheelHit hit;
        if (wheel.GetGroundHit(out hit))
        {
            if (hit.collider.gameObject == roadMesh)
            {
                playDustEffect(wheel, false);
            }
            else
            {
                // Below 30 rpm either way the wheel is too slow to throw dust even off road.
                if (Mathf.Abs(wheel.rpm) < 30f)
                {
                    playDustEffect(wheel, false);
                }
                else 
                {
                    playDustEffect(wheel, true);
                }
                
                playTrailEffect(wheel, false);
            }
        }
        else 
        {
            // With no ground contact, both dust and trail are stopped.
            playDustEffect(wheel, false);
            playTrailEffect(wheel, false);
        }
    }

    void playTrailEffect(WheelCollider wheel, bool play)
    {
        if (SkidmarkEffect)
        {
            if (play)
            {
                //If the trail is off, create a new trail
                if (trail == null)
                {
                    trail = createTrail(wheel.transform.position, "Skidmark", effectsParent);
                }
            }
            else
            {
                // dropTrail ignores null, and clearing the field makes the next play call create a
                // new container.
                dropTrail(trail);
                trail = null;
            }
        }
    }

    void playDustEffect(WheelCollider wheel, bool play) 
    {
        if (DustEffect && particleSystem != null)
        {
            playParticleSystem(particleSystem, play);
        }
    }

    void playParticleSystem(ParticleSystem particles, bool play) 
    {
        // Play and Stop are called only when the state changes, so repeated requests each frame do
        // not restart the emitter.
        if (!particles.isPlaying && play)
        {
            particles.Play();
        }
        else if (particles.isPlaying && !play)
        {
            particles.Stop();
        }
    }


    public void stopAllDustEffects() 
    {
        playDustEffect(wheel, false);
    }

    public void stopAllTrailEffects() 
    {
        playTrailEffect(wheel, false);
    }

}
