using UnityEngine;

public class GAME_CART : MonoBehaviour {
//GAME CART

public Transform wheel1;
public Transform wheel2;
public bool move;

	// Use this for initialization
	void Start () {
	  
	}
	
	// Update is called once per frame
	void Update () {
	  if(move) {
	    // Both wheels spin at the same 250 degrees per second about local X only while move is
	    // set.
	    wheel1.transform.Rotate( 250f * Time.deltaTime, 0f, 0f );
	    wheel2.transform.Rotate( 250f * Time.deltaTime, 0f, 0f );
	  }
	}
}
