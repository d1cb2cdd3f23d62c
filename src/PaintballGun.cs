/*
 * While isFiring is on, spawns a bullet from the "Bullets" pool at BulletSpawn every half second,
 * gives it a random bullet and trail material pair and the root object's name, and triggers the
 * Shoot animation; FireWeapon toggles firing.
 */
using PathologicalGames;
using UnityEngine;

public class PaintballGun : MonoBehaviour
{
    public Transform BulletSpawn;
    public GameObject BulletPrefab;
    Animator anim;
    public Material[] BulletMaterials;
    public Material[] TrailMaterials;
    public bool isFiring = false;
    /// <summary>
    /// Starting at 1 lets the first shot fire on the first firing frame.
    /// </summary>
    float currentTime = 1f;
    // Use this for initialization
    void Start()
    {
        anim = GetComponentInParent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

        if (isFiring)
        {
            if (currentTime >= 0.5f) //shoot every half second 
            {
                currentTime = 0f;
                Transform bullet = PoolManager.Pools["Bullets"].Spawn(BulletPrefab.transform, BulletSpawn.position, BulletSpawn.rotation);
                // The same index picks the trail, so TrailMaterials needs at least as many entries
                // as BulletMaterials.
                int rand = Random.Range(0, BulletMaterials.Length);
                bullet.GetComponent<PB_Bullet>().Initialize(BulletMaterials[rand], TrailMaterials[rand], gameObject.transform.root.name);
                anim.SetTrigger("Shoot");
            }
            // The timer only runs while firing, so a pause keeps the time left toward the next
            // shot.
            currentTime += Time.deltaTime;
        }
    }


    public void FireWeapon()
    {
        isFiring = !isFiring;
    }

}
