using PathologicalGames;
using UnityEngine;

/// <summary>
/// A pooled paintball: painted by the gun that fired it, it flies forward and goes back to the "Bullets"
/// pool after LifeTime seconds.
/// </summary>
public class PB_Bullet : MonoBehaviour
{
    public float Speed = 20f;
    public float LifeTime = 2f;
    public string Shooter;

    public void Initialize(Material bulletMaterial, Material trailMaterial, string shooter)
    {
        GetComponent<Renderer>().material = bulletMaterial;
        GetComponentInChildren<TrailRenderer>().material = trailMaterial;
        Shooter = shooter;
        GetComponent<Rigidbody>().velocity = transform.forward * Speed;
        Invoke("Despawn", LifeTime);
    }

    void Despawn()
    {
        PoolManager.Pools["Bullets"].Despawn(transform);
    }
}
