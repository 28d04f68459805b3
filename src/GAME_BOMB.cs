/*
 * Waits timer seconds after spawn, then explodes: while the game is in Play it costs 5 health if
 * the worm's first segment is within 7.5 units and flings props named BARREL or CART within 7
 * units, then spawns the explosion effect and destroys itself in any state.
 */
using UnityEngine;

public class GAME_BOMB : MonoBehaviour {

//GAME BOMB
public float timer;
public GameObject explosion;

	// Use this for initialization
	void Start () {
	  Invoke( "Explode", timer );
	}
	
	void Explode() {
		if(GAME_MANAGER.manager.gameState==GameState.Play) {
		  var dist = Vector3.Distance( transform.position, GAME_MANAGER.manager.worm.segments[0].position );
		  if(dist < 7.5f) {
		    GAME_MANAGER.manager.takeHealth(5);
		  }
		  foreach(Transform p in GAME_MANAGER.manager.props) {
		    if(p.transform.name=="BARREL" || p.transform.name=="CART") {
		      var d = Vector3.Distance( transform.position, p.position );
		      if(d <= 7f && !GAME_MANAGER.manager.input.jumping) {
		        var dir = (p.transform.position - transform.position).normalized;
		      // The upward impulse scales with the prop's mass, but the outward push does not.
		      p.GetComponent<Rigidbody>().AddForce( Vector3.up * p.GetComponent<Rigidbody>().mass * 150f * Time.fixedDeltaTime + dir * 170f * Time.fixedDeltaTime,ForceMode.Impulse);
		      p.GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),Random.Range(-1f,1f)) * p.GetComponent<Rigidbody>().mass * 3f * Time.fixedDeltaTime,ForceMode.Impulse);
		      }
		    }
		  }
		}
		Instantiate( explosion, transform.position, Quaternion.identity );
		Destroy( gameObject );
	}
}
