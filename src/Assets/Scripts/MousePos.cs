using UnityEngine;

public class MousePos : MonoBehaviour
{
    public float multiplier;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // A z of 1 puts the point one unit in front of the camera. multiplier scales the pixel
        // coordinates before conversion.
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x*multiplier, Input.mousePosition.y*multiplier, 1));
    }
}
