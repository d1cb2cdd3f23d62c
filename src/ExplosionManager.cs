/*
 * Runs a repeating area blast. After a 5 s delay a crosshair and a warning appear while the
 * Explosion transform is sent to random points above the arena every 2 s. The trigger sphere is
 * then enabled for the 2 s in which the blast grows to full size. Every "RB"-tagged body that
 * enters is collected and, 1 s later, Explode reverses and strengthens its velocity. Explode is
 * what starts the next countdown, so after InitExplosion the cycle continues only while blasts
 * keep catching something.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ExplosionManager : MonoBehaviour {

    public GameObject Crosshair;
	public Transform Explosion;
    public GameObject ExplosionEffect;
	public SphereCollider sphereCol;
	public GameObject WarningObj;
    public AudioClip BlastSound;
    AudioSource audio_blast;
    bool Exploded = false;
    public List<GameObject> CollidedTops = new List<GameObject>();

    void Start()
    {
        audio_blast = GetComponent<AudioSource>();
        Explosion.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        WarningObj.SetActive(false);
        sphereCol = GetComponent<SphereCollider>();
        Crosshair.SetActive(false);
    }

	public void InitExplosion()
	{
		// Stopping running coroutines first keeps two countdowns from driving the same crosshair,
		// warning and collider at once.
		StopAllCoroutines();
		StartCoroutine(StartExplosionCountdown());
	}

	public void ChangePosition()
	{
		// With integer bounds the upper limit is exclusive, so each axis lands on a whole number
		// from -11 to 10.
		float xPos = UnityEngine.Random.Range(-11, 11);
        float zPos = UnityEngine.Random.Range(-11, 11);
		// The move lasts 4 s but a new point is chosen every 2 s, so the blast is usually
		// redirected before it arrives.
		Explosion.DOMove(new Vector3(xPos, 12f, zPos), 4f);
	}

	public IEnumerator StartExplosionCountdown()
	{
		yield return new WaitForSeconds(5f);
        // Shrunk again here, as the last growth left it full size.
        Explosion.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Crosshair.SetActive(true);
        // The blast wanders for the 5 s the warning is shown, then rests 1 s before growing; from
        // start a full cycle takes 13 s.
        InvokeRepeating("ChangePosition", 0f, 2f);
        WarningObj.SetActive(true);
        yield return new WaitForSeconds(5f);
        CancelInvoke();
        yield return new WaitForSeconds(1f);
		// The trigger is live only while the blast grows, so bodies are caught only in that 2 s
		// window.
		sphereCol.enabled = true;
        Explosion.DOScale(Vector3.one, 2f);
        WarningObj.SetActive(false);
		yield return new WaitForSeconds(2f);
		sphereCol.enabled = false;
        Crosshair.SetActive(false);
	}

    private void OnTriggerEnter(Collider collision)
    {
        if(collision.gameObject.CompareTag("RB") && !Exploded)
        {
            // Every entry schedules Explode 1 s later. The Exploded flag lets only the first of
            // these act until DeactivateExplosion clears it, and keeps tops entering after the
            // blast off the list, so the next blast does not throw them back.
            CollidedTops.Add(collision.gameObject);
            Invoke("Explode", 1f);
        }
    }

    void Explode()
    {
        if(!Exploded)
        {
            Exploded = true;
            // Drops bodies destroyed during the 1 s delay before their components are read.
            CleanUpObjects();
            if(CollidedTops.Count > 0)
            {
                for (int i = 0; i < CollidedTops.Count; i++)
                {
                    CollidedTops[i].GetComponent<RB_Collision>().AutoMove = false;
                    // Turning AutoMove off first keeps the movement code from overwriting this
                    // velocity; for example (2, 0, -4) becomes (-5, 0, 10), and movement resumes
                    // 0.4 s later.
                    CollidedTops[i].GetComponent<Rigidbody>().velocity = -CollidedTops[i].GetComponent<Rigidbody>().velocity * 2.5f;
                    CollidedTops[i].GetComponent<RB_Collision>().ResumeAutoMoveDelayed();
                }
            }
            ExplosionEffect.SetActive(true);
            audio_blast.PlayOneShot(BlastSound);
            Debug.Log("EXPLODED");
            CollidedTops.Clear();
            Invoke("DeactivateExplosion", 4f);
            StartCoroutine(StartExplosionCountdown());
        }
    }

    private void CleanUpObjects()
    {
        // Walking backwards lets RemoveAt shift later entries without skipping any.
        for (int i = CollidedTops.Count - 1; i >= 0; i--)
        {
            if(CollidedTops[i] == null)
            {
                CollidedTops.RemoveAt(i);
            }
        }
    }

    private void DeactivateExplosion()
    {
        ExplosionEffect.SetActive(false);
        // Re-arms the trigger 4 s after the blast.
        Exploded = false;
    }
}
