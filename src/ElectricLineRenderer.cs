/*
 * Each frame, sets five LineRenderer positions: this object's position, three points at a quarter,
 * half and three quarters of the way to the target, each shifted randomly on every axis, and then
 * the target's position, so the renderer needs at least five positions.
 */
using UnityEngine;

public class ElectricLineRenderer : MonoBehaviour {

    /// <summary>
    /// Read every frame in Update, so it must be assigned before play.
    /// </summary>
    public GameObject targetObject;
    
    private LineRenderer lineRenderer;
    /// <summary>
    /// Each middle point moves by a value in [-randomX, randomX], so zero on all three axes gives a
    /// straight line.
    /// </summary>
    public float randomX = 0.01f; //the random factor of x axis. increase for more spikes
    public float randomY = 0.01f; //same, but with y
    public float randomZ = 0.01f; //same as x


/// <summary>
/// Runs before the first Update, so lineRenderer is set before it is used.
/// </summary>
void Start () {
		//This links the script to the LineRenderer
        lineRenderer = GetComponent<LineRenderer>();
    }


    // Update is called once per frame

    void Update () {
		//This assigns the first point of the LineRenderer to the start of the object
        lineRenderer.SetPosition (0, transform.position);

        
		//This following foor loop is where the LineRenderer arranges all the points
        for (int i = 1; i < 4; i++)
        {
            //First this lerps the target line transform to the target, by i/4.0f. So every new set 
            //it moves it 1/4th closer to the target
            Vector3 startPoint = Vector3.Lerp(transform.position, targetObject.transform.position, i / 4.0f);
            //We then assign the above information to startPoint

            //Then we start using the random function to shift the starting line points from its straight path
            startPoint.x += Random.Range(-(randomX), randomX);
            startPoint.y += Random.Range(-(randomY), randomY);
            // Example: with randomZ 0.01, a point whose z is 2 ends up between 1.99 and 2.01.
            startPoint.z += Random.Range(-(randomZ), randomZ);

            //So as the for loop arranges its points, the points are adjacent and closer to the target
            //with a small skew to them.
            lineRenderer.SetPosition(i, startPoint);
        }
            //Now the last point. Is the target itself.
            lineRenderer.SetPosition(4, targetObject.transform.position);
        }
        }
