using UnityEngine;

public class TrexTriggerUp : MonoBehaviour {
    
    public Animator trexAnim;
    private Rigidbody2D ballRB;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
}
