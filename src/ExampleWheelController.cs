using UnityEngine;
 
/// <summary>
/// Drives a wheel by spinning its rigidbody with arrow keys and feeds its spin speed to a
/// motion-vector material.
/// </summary>
public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;
 
    /// <summary>
    /// Caches the shader property ID so the string is not looked up every frame.
    /// </summary>
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
 
    private Rigidbody m_Rigidbody;
 
    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Unity caps angular velocity at 7 rad/s by default, so the cap is raised to 100 to let
        // torque spin the wheel faster.
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }
    void Update()
    {
        bool forwards = Input.GetKey(KeyCode.UpArrow); //Replace KeyCodes with whatever works for your game
        bool backwards = Input.GetKey(KeyCode.DownArrow);
        if (forwards)
        {
            // adjust the force if needed; a spin change of acceleration times the frame's time, so
            // the wheel speeds up alike at any frame rate
            m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration * Time.deltaTime, 0, 0), ForceMode.VelocityChange);
        }
        else if (backwards)
        {
            // adjust the force if needed
            m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration * Time.deltaTime, 0, 0), ForceMode.VelocityChange);
        }
 
        // Negated because forward torque is around -X. Divided by 100 and clamped to ±0.25, so the
        // effect stops growing at 25 rad/s.
        var speed = -m_Rigidbody.angularVelocity.x / 100;
        if (motionVectorRenderer)
        {
            // Reading renderer.material gives this renderer its own material instance, so other
            // wheels keep their own value.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(speed, -0.25f, 0.25f));
        }
    }
}
