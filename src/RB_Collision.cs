/*
 * Shared body for player and AI, reacting to "RB" bodies and to "Out". A hit records the other
 * body, plays a random sound, stops auto-move and pushes this body away from the contact; movement
 * resumes 0.4 s later. The push is PushbackForce for the player and 1200 to 1500 for an AI.
 * Touching Out grows the last hitter and counts the knockout if the player made it. It then
 * reports the loss to the manager, removing an AI or ending the game for the player, and destroys
 * this body after 0.2 s.
 */
using UnityEngine;
using DG.Tweening;

public class RB_Collision : MonoBehaviour
{
    public GameObject LastCollidedObject;
    public bool Occupied;
    public bool isAI;
    public bool isDead = false;
    public float PushbackForce = 5f;
    public float MinForce = 1200f;
    public float MaxForce = 1500f;
    public Rigidbody m_Rigidbody;
    public Transform m_Transform;
    public bool AutoMove = false;
    public AudioClip[] CollisionSounds;
    [HideInInspector]
    public AudioSource m_Audio;
    public AudioClip PocketSound;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("RB"))
        {
            LastCollidedObject = collision.gameObject;
            CollisionSound();
            // Auto-move is stopped so the subclasses' FixedUpdate does not overwrite the push
            // velocity.
            AutoMove = false;
            Vector3 contactPoint = collision.contacts[0].point;
            Vector3 normalPoint = contactPoint - m_Transform.position;
            // Negated, the vector points from the contact toward this body's center, pushing it
            // away from the hit.
            normalPoint = -normalPoint.normalized;
            if (!isAI)
            {
                m_Rigidbody.AddForce(normalPoint * PushbackForce);
            }
            else
            {
                m_Rigidbody.AddForce(normalPoint * Random.Range(MinForce, MaxForce));
            }
            Invoke("ResumeAutoMove", 0.4f);
        }
        if (collision.gameObject.CompareTag("Out") && !isDead)
        {
            if(LastCollidedObject != null)
            {
                // The body that knocked this one out grows as a reward.
                LastCollidedObject.GetComponent<RB_Collision>().ScaleUp();
            }
            if (SaveData.Instance.Vibration)
            {
                Handheld.Vibrate();
            }
            m_Audio.PlayOneShot(PocketSound);

            // Only knockouts by the player count.
            if (LastCollidedObject != null && LastCollidedObject.GetComponent<RB_Player>())
            {
                RB_AIManager.Instance.AddToPocket();
            }
            if (GetComponent<RB_AI>())
            {
                RB_AIManager.Instance.RemoveFromAI(GetComponent<RB_AI>());
            }
            else if (GetComponent<RB_Player>())
            {
                if (LastCollidedObject != null)
                { 
                    RB_AIManager.Instance.GameLose(LastCollidedObject.name);
                }
                else
                {
                    RB_AIManager.Instance.GameLose(string.Empty);
                }
            }
            // isDead keeps a second touch of Out before destruction from running all this again.
            isDead = true;
            Destroy(this.gameObject, 0.2f);
        }
    }

    public void ResumeAutoMove()
    {
        AutoMove = true;
    }

    public void ScaleUp()
    {
        // Each knockout adds 0.15 per axis over 1 s and 0.5 mass, e.g. scale 1 becomes 1.15.
        Vector3 scale = transform.localScale + new Vector3(0.15f, 0.15f, 0.15f);
        transform.GetComponent<Rigidbody>().mass += 0.5f;
        transform.DOScale(scale, 1f);
    }

    public void DisableAutoMove()
    {
        AutoMove = false;
        ResumeAutoMoveDelayed();
    }

    void CollisionSound()
    {
        int rand = Random.Range(0, CollisionSounds.Length);
        // Integer Random.Range excludes the upper bound, so the index is always valid while
        // CollisionSounds is not empty.
        m_Audio.PlayOneShot(CollisionSounds[rand]);
    }

    public void ResumeAutoMoveDelayed()
    {
        // The name-based Invoke runs ResumeAutoMove once after 0.4 s.
        Invoke("ResumeAutoMove", 0.4f);
    }
}
