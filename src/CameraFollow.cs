using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform Target;
    public Transform DefaultTarget;
    public Vector3 targetOffset;
    private Transform Self;
    public float SmoothDamp = 10f;
    // Use this for initialization
    void Start()
    {
        Self = transform;
    }

    void FixedUpdate()
    {
        if (Target) 
        {
            // targetOffset is subtracted, so it points from the camera toward the target. In
            // FixedUpdate, deltaTime is the fixed step, so at 0.02 s and SmoothDamp 10 each step
            // covers 20% of the remaining gap.
            Vector3 pos = Target.position - targetOffset;
            Self.position = Vector3.Lerp(Self.position, pos, Time.deltaTime * SmoothDamp);
        }
    }
    /// <summary>
    /// Switches back to the default cam target
    /// </summary>
    public void SwitchDefault() 
    {
        Target = DefaultTarget;
    }
}
