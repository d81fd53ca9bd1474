/*
 * The tutorial elements show only when the level label reads "1" and the score label reads "0".
 * Otherwise the panel is hidden and the rest are moved far away.
 */
using UnityEngine;

public class TeachControl : MonoBehaviour 
{
    public UILabel current_level;
    public UILabel current_score;
    public GameObject Collider_obj;
    public GameObject handmove;
    public GameObject panelTarget;
    /// <summary>
    /// This is static, so every instance shares it, and it keeps its value across scene loads until
    /// something reassigns it.
    /// </summary>
    public static bool isShow = false;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // This is a plain text comparison, so "01" or " 1" would not match.
        if (current_level.text == "1" && current_score.text == "0")
        { 
            Collider_obj.transform.localPosition = new Vector3(1, 167.6f, 306.5629f);

            if (isShow)
            {
                panelTarget.gameObject.SetActive(true);
                this.transform.localPosition = new Vector3(1.700912f, 16.12128f, 515.4407f);
                handmove.transform.localPosition = new Vector3(0, 0, 272.8295f);
            }
           


        }
        else
        {
            panelTarget.gameObject.SetActive(false);
            Collider_obj.transform.localPosition = new Vector3(1000, 0, 0);
            // These are hidden by moving them far along x rather than deactivating them, so their
            // own scripts keep running.
            this.transform.localPosition = new Vector3(10000, 0 ,0);
            handmove.transform.localPosition = new Vector3(10000, 0 ,0);


        }
   
    }

  
}
