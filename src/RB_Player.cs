/*
 * Player-controlled body: its PlayerEvent drag sets the facing, FixedUpdate moves it forward at
 * MoveSpeed while AutoMove is on, and Update keeps the gun firing exactly while moving and freezes
 * the body outside GameStart.
 */
using UnityEngine;

public class RB_Player : RB_Collision
{
    public float MoveSpeed = 5f;
    Camera m_Camera;

    public PlayerEvent p_event;
    public Animator anim;
    float X;
    const float startAngle = 360f;
    PaintballGun gun;
    // Use this for initialization
    void Start()
    {
        m_Camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        gun = GetComponentInChildren<PaintballGun>();
        m_Transform = transform;
        anim = GetComponentInChildren<Animator>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Audio = GetComponent<AudioSource>();
        // Wiring the drag handler to this transform makes drags turn the player.
        p_event.Player_t = m_Transform;

    }

    // Update is called once per frame
    void Update()
    {
        anim.SetFloat("Speed", m_Rigidbody.velocity.magnitude);
        if (RB_AIManager.Instance.CurrentState != GameState.GameStart)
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
    
    float AngleBetweenTwoPoints(Vector3 a, Vector3 b)
    {
        // Gives the angle of a - b in the XY plane, e.g. a = (1, 1, 0), b = zero gives 45.
        return Mathf.Atan2(a.y - b.y, a.x - b.x) * Mathf.Rad2Deg;
    }

    void FixedUpdate()
    {
        if (AutoMove)
        {
            // Replacing velocity every step makes speed constant and cancels physics pushes until
            // AutoMove is turned off.
            m_Rigidbody.velocity = transform.forward * MoveSpeed;
        }
    }
}
