using UnityEngine;

public class DeleteMeAfterSeconds : MonoBehaviour
{
    public float seconds = 5f; // How long the object lives before it deletes itself

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        Destroy(gameObject, seconds); // Delete this object after the delay
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
