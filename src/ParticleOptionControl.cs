/*
 * Switches emission and the particle cap of each registered ParticleSystem to match the quality
 * level. A static set holds the registered instances and a static field caches the last level
 * read. OnOptionChanged re-reads the level and passes it to every registered instance only when it
 * has changed. Awake caches the system and its cap, OnEnable and Start register the instance and
 * apply the level, and OnDisable and OnDestroy unregister it.
 */
using UnityEngine;

public class ParticleOptionControl : MonoBehaviour
{
    private static System.Collections.Generic.HashSet<ParticleOptionControl> list = new System.Collections.Generic.HashSet<ParticleOptionControl>();
    /// <summary>
    /// -1 means no level has been read yet, which makes Start take the first reading.
    /// </summary>
    private static int managedQuality = -1;

    public enum ParticleEmitLevel { Low, High, Count }    
    private static int[] maxParticle = new int[] { 2, 10 };
    private int particleMax;
    /// <summary>
    /// Level last applied to this instance; a repeat call with the same level changes nothing.
    /// </summary>
    private int _qualtiy = -1;
    private ParticleSystem particle;
    public bool ControledParticle = false;

    public static void OnOptionChanged()
    {
        var nqlty = QualitySettings.GetQualityLevel();

        if(nqlty != managedQuality)
        {
            managedQuality = nqlty;

            foreach(var pc in list)
            {
                pc._OnOptionChanged();
            }
        }
    }

    void Start()
    {
        // OnEnable runs before Start, so on the first enable both levels are still -1 and nothing
        // is applied until this reading reaches the instance through the set.
        if(managedQuality == -1)
        {
            OnOptionChanged();
        }
        if(particle != null)
        {
            if(!list.Contains(this))
            {
                list.Add(this);
            }
        }
        else
        {
            // Without a ParticleSystem the component removes itself.
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        list.Remove(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void OnEnable()
    {
        if(particle == null)
        {
            return;
        }
        _OnOptionChanged();
        if(!list.Contains(this))
        {
            list.Add(this);
        }
    }

    void Awake()
    {
        if(particle == null)
        {
            particle = this.gameObject.GetComponent<ParticleSystem>();
        }
        if(particle != null)
        {
            particleMax = particle.maxParticles;
            if(particleMax > maxParticle[(int)ParticleEmitLevel.High])
            {
                particleMax = maxParticle[(int)ParticleEmitLevel.High];
            }
        }
    }
    

    private void _OnOptionChanged()
    {
        if(enabled == false)
        {
            return;
        }
        if(_qualtiy != managedQuality)
        {
            _qualtiy = managedQuality;
            // Levels 0 and 1 emit only for ControledParticle systems, capped at 2; level 2 emits
            // capped at 2; higher levels emit with the cached cap, e.g. 10 for a system made with
            // 50.
            switch(_qualtiy)
            {
                case (int)ParticleEmitLevel.Low:
                case (int)ParticleEmitLevel.High:
                    particle.enableEmission = ControledParticle;
                    if(ControledParticle)
                    {
                        particle.maxParticles = maxParticle[(int)ParticleEmitLevel.Low];
                    }
                    break;
                case (int)ParticleEmitLevel.Count:
                    particle.enableEmission = true;
                    particle.maxParticles = maxParticle[(int)ParticleEmitLevel.Low];
                    break;
                default:
                    particle.enableEmission = true;
                    particle.maxParticles = particleMax;
                    break;
            }
        }
    }
}
