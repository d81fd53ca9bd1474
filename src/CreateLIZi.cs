/*
 * Each frame, this checks which of the three slot flags is set. It then waits for the matching
 * static start flag on GameLevelController. When that flag is true, it spawns one copy each of tx1
 * and tx2 at this object's position and rotation, then clears the flag so they spawn once each
 * time the flag is raised.
 */
using UnityEngine;

public class CreateLIZi : MonoBehaviour
{
    /// <summary>
    /// The slots are checked in the order left, center, right, so only the first set flag counts.
    /// </summary>
    public bool isleft;
    public bool isCenter;
    public bool isRight;

    public GameObject tx1;
    public GameObject tx2;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {

        if (isleft)
        {
            if (GameLevelController.isFirstStart)
            {
                GameObject.Instantiate(tx1, this.transform.position, this.transform.rotation);
                GameObject.Instantiate(tx2, this.transform.position - new Vector3(0, 0, 0), this.transform.rotation);
                // Any other component that checks this same flag later in the frame will see
                // false.
                GameLevelController.isFirstStart = false;
            }
        }
        else if (isCenter)
        {
            if (GameLevelController.isSecondStart)
            {
                GameObject.Instantiate(tx1, this.transform.position, this.transform.rotation);
                GameObject.Instantiate(tx2, this.transform.position - new Vector3(0, 0, 0), this.transform.rotation);
                GameLevelController.isSecondStart = false;
            }
        }
        else if (isRight)
        {
            if (GameLevelController.isThriedStart)
            {
                // Only the right slot offsets tx1, placing it 0.03 further along negative z than
                // this object.
                GameObject.Instantiate(tx1, this.transform.position + new Vector3(0, 0, -0.03f), this.transform.rotation);
                GameObject.Instantiate(tx2, this.transform.position - new Vector3(0, 0, 0), this.transform.rotation);
                GameLevelController.isThriedStart = false;
            }
        }
    }

}
