using UnityEngine;

public class GAME_BIRD : MonoBehaviour {
//GAME BIRD

Vector3 pos;

	// Use this for initialization
	void Start () {
		// The first target is only set after the first delay, so until then the bird faces the
		// zero position.
		InvokeRepeating( "ChangePos", Random.Range(3f,10f), Random.Range(3f,10f) );
	}
	
	void ChangePos() {
		pos = new Vector3( Random.Range(-120f,120f), 21f, Random.Range(-120f,120f));
	}

	// Update is called once per frame
	void Update () {
	  transform.Translate( 0f, 0f, 1.2f * Time.deltaTime );
	  transform.LookAt( pos );
	}
}
