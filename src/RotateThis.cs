using UnityEngine;

/// <summary>
/// Spins the object by the given angles per second.
/// </summary>
public class RotateThis : MonoBehaviour
{
    public float rotationSpeedX = 90;
    public float rotationSpeedY;
    public float rotationSpeedZ;
    public bool local = true;
    private Vector3 rotationVector;
    private Transform trans;

    // Use this for initialization
    void Start()
    {
        trans = this.transform;
        // Read only once in Start, so changing the speeds later has no effect.
        rotationVector = new Vector3(rotationSpeedX, rotationSpeedY, rotationSpeedZ);
    }

    // Update is called once per frame
    void Update()
    {
        if (local)
        {
            trans.Rotate(rotationVector * Time.deltaTime, Space.Self);
        }
        else
        {
            trans.Rotate(rotationVector * Time.deltaTime, Space.World);
        }
    }
}
