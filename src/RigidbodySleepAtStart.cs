using UnityEngine;

public class RigidbodySleepAtStart : MonoBehaviour
{
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.Sleep();   // Putting the Rigidbody to sleep
    }
}
