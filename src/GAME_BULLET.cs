using UnityEngine;

public class GAME_BULLET : MonoBehaviour {

//GAME BULLET

	// Use this for initialization
	void Start () {
	  Destroy( gameObject, 3f );
	}

	// Update is called once per frame
	void Update () {
	  transform.Translate( 0f, 0f, 40f * Time.deltaTime );
	  if(GAME_MANAGER.manager.gameState==GameState.Play) {
	    foreach(Transform seg in GAME_MANAGER.manager.worm.segments) {
	      // A bullet that comes within 1 unit of any segment takes 1 health and is spent.
	      if(Vector3.Distance( transform.position, seg.position ) <= 1f) {
	        GAME_MANAGER.manager.takeHealth(1);
	        Destroy( gameObject );
	        break;
	      }
	    }
	  }
	}
}
