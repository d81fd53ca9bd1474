/*
 * In Awake, this shrinks nine assigned objects to one ten-thousandth of their scale, so they start
 * out effectively invisible. Start and Update do nothing, so no code in this class restores their
 * size.
 */
using UnityEngine;

public class SuccessDialogLogic : MonoBehaviour {
    public GameObject starLabel;
    public GameObject starText;
    public GameObject coinLabel;
    public GameObject coinText;
    public GameObject firstBtn;
    public GameObject secondBtn;
    public GameObject thirdBtn;

    public GameObject SpriteUp;
    public GameObject SpriteDown;
	// Use this for initialization
	void Awake () {
        // Multiplying keeps each object's proportions: a scale of (1,2,1) becomes
        // (0.0001,0.0002,0.0001). Every field must be assigned, or Awake throws at the first empty
        // one and the objects after it stay full size.
        starLabel.gameObject.transform.localScale = starLabel.gameObject.transform.localScale * 0.0001f;
        starText.gameObject.transform.localScale = starText.gameObject.transform.localScale * 0.0001f;
        coinLabel.gameObject.transform.localScale = coinLabel.gameObject.transform.localScale * 0.0001f;
        coinText.gameObject.transform.localScale = coinText.gameObject.transform.localScale * 0.0001f;
        firstBtn.gameObject.transform.localScale = firstBtn.gameObject.transform.localScale * 0.0001f;
        secondBtn.gameObject.transform.localScale = secondBtn.gameObject.transform.localScale * 0.0001f;
        thirdBtn.gameObject.transform.localScale = thirdBtn.gameObject.transform.localScale * 0.0001f;
        SpriteUp.gameObject.transform.localScale = SpriteUp.gameObject.transform.localScale * 0.0001f;
        SpriteDown.gameObject.transform.localScale = SpriteDown.gameObject.transform.localScale * 0.0001f;
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
