/*
 * AI opponent. Every 2 s it clears all claims, draws a speed from 3 to 5 and, at even odds, either
 * chases the nearest unclaimed rival or heads for a random spawn point. Within 3 units of that
 * point it switches to the nearest rival. Update turns toward Target and keeps the gun firing
 * exactly while AutoMove is on, and FixedUpdate drives it along its facing. Both act only in
 * GameStart; in any other state it stops and turns kinematic.
 */
using UnityEngine;

public class RB_AI : RB_Collision
{
    float minSpeed = 3f;
    float maxSpeed = 5f;
    float closestDist;
    public Transform Target;
    public Animator anim;
    public float CurrentSpeed;
    PaintballGun gun;
    bool RandomTarget;
    // Use this for initialization
    void Start()
    {
        m_Transform = transform;
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Audio = GetComponent<AudioSource>();
        anim = GetComponentInChildren<Animator>();
        gun = GetComponentInChildren<PaintballGun>();
        // Registering here counts this body in the manager's live list and its remaining count.
        RB_AIManager.Instance.AddToAI(this);
        // Movement waits until the match countdown calls ResumeAutoMove.
        AutoMove = false;
        Occupied = false;
        InvokeRepeating("SwitchTarget", 0f, 2f);
        isAI = true;
        SwitchSpeed();
    }

    // Update is called once per frame
    void Update()
    {
        anim.SetFloat("Speed", m_Rigidbody.velocity.magnitude);
        if (AutoMove && RB_AIManager.Instance.CurrentState == GameState.GameStart)
        {
            // RandomTarget marks Target as a spawn point rather than a rival, so reaching it means
            // picking a real opponent.
            if (RandomTarget && Target != null && Vector3.Distance(m_Transform.position, Target.position) <= 3f)
            {
                RandomTarget = false;
                GetNearestTarget(m_Transform);
            }
            if (Target != null)
            {
                Quaternion targetRotation = Quaternion.LookRotation(Target.gameObject.transform.position - m_Transform.position);
                // Turns a fraction 8 times the frame time toward the target each frame, easing
                // rather than snapping.
                m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, targetRotation, 8f * Time.deltaTime);
            }
            if (Target == null)
            {
                // Target is null when the chased rival was destroyed or no unclaimed rival was
                // found, so it falls back to a spawn point.
                GetRandomSpawn();
            }
        }
        else if (RB_AIManager.Instance.CurrentState != GameState.GameStart)
        {
            AutoMove = false;
            m_Rigidbody.isKinematic = true;
        }
        if (AutoMove && !gun.isFiring)
        {
            gun.isFiring = true;
        }
        else if (!AutoMove && gun.isFiring)
        {
            gun.isFiring = false;
        }
    }

    private void FixedUpdate()
    {
        if (Target != null && AutoMove && RB_AIManager.Instance.CurrentState == GameState.GameStart)
        {
            // Velocity is replaced every physics step, so collision pushes only take effect while
            // AutoMove is off.
            m_Rigidbody.velocity = transform.forward * CurrentSpeed;
        }
    }

    void GetNearestTarget(Transform seeker)
    {
        Target = null;
        // Rivals 1000 units or more away are never picked.
        closestDist = 1000;
        foreach (RB_Collision top in RB_AIManager.Instance.RB_AIs)
        {
            float distance = 0f;

            if (seeker != null && top.m_Transform != null)
            {
                distance = Vector3.Distance(seeker.position, top.m_Transform.position);
            }
            if (distance < closestDist)
            {
                if (seeker != top && top.m_Transform != m_Transform && !top.Occupied)
                {
                    closestDist = distance;
                    Target = top.m_Transform;
                }
            }
        }
        // Occupied marks the nearest rival as claimed so other AIs skip it until ResetTargets clears
        // it.
        if (Target != null)
        {
            // Claiming the chosen rival makes other AIs searching afterwards skip it.
            Target.GetComponent<RB_Collision>().Occupied = true;
        }
    }

    void GetRandomSpawn()
    {
        RandomTarget = true;
        Target = RB_AIManager.Instance.AISpawns[Random.Range(0, RB_AIManager.Instance.AISpawns.Length)];
    }

    void SwitchTarget()
    {
        ResetTargets();
        SwitchSpeed();
        // Random.value is in [0, 1], so each choice is about equally likely.
        bool chaseNearest = Random.value > 0.5f;
        if (chaseNearest)
        {
            GetNearestTarget(m_Transform);
            
        }
        else
        {
            GetRandomSpawn();
        }

    }

    void SwitchSpeed()
    {
        CurrentSpeed = Random.Range(minSpeed, maxSpeed);
    }

    void ResetTargets()
    {
        // Clears the claims of every registered body, including those made by other AIs, so a
        // claim lasts at most until any AI's next 2 s switch.
        for (int i = 0; i < RB_AIManager.Instance.RB_AIs.Count; i++)
        {
            RB_AIManager.Instance.RB_AIs[i].Occupied = false;
        }
    }
}
