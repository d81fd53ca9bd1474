using UnityEngine;

public class TeachLevel : MonoBehaviour {
    private int Level_dex;
    public GameObject HandObj;
	// Use this for initialization
	void Start ()
    {
        GetData();
        // Zero is also what GetInt returns when the key was never saved, so a fresh install hides
        // the hand off screen.
        if (Level_dex == 0)
        {
            HandObj.transform.position = new Vector3(10000, 10, 0);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void setdata()
    {
        PlayerPrefs.SetInt("LEVEL_DEX", Level_dex);
    }

    void GetData()
    {
        Level_dex = PlayerPrefs.GetInt("LEVEL_DEX");
    }
}
