/// <summary>
/// Gently tilts the object by adding three sine offsets to its starting up vector every frame. Each
/// axis has its own frequency, so the combined motion takes a long time to repeat.
/// </summary>
public class Sway : UnityEngine.MonoBehaviour {
    public System.Single xFreq = .157f;

    public System.Single yFreq = .1235697f;

    public System.Single zFreq = .133f;

    public System.Single xMax = .021f;

    public System.Single zMax = .016f;

    private UnityEngine.Vector3 baseUpVector;

    private System.Single randTimeOffset;

    private void Start()
    {
        randTimeOffset = UnityEngine.Random.value * 400f;
        baseUpVector = transform.up;
    }

    private void Update()
    {
        // Scaling time by 2π means a frequency f gives f cycles per second. The random start of up
        // to 400 keeps copies out of step, and the y offset also uses xMax.
        float phase = randTimeOffset + UnityEngine.Time.time * UnityEngine.Mathf.PI * 2f;
        UnityEngine.Vector3 offset;
        offset.x = xMax * UnityEngine.Mathf.Sin(phase * xFreq);
        offset.y = xMax * UnityEngine.Mathf.Sin(phase * yFreq);
        offset.z = zMax * UnityEngine.Mathf.Sin(phase * zFreq);
        transform.up = baseUpVector + offset;
    }
}
