using UnityEngine;

public class PQ_End : MonoBehaviour
{
    public Transform end;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Copies end's world position every frame so this object follows it.
        transform.position = end.position;
    }
}
