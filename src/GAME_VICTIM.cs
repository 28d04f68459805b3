using UnityEngine;

public class GAME_VICTIM : MonoBehaviour {

//GAME VICTIM
public GameObject bullet;
private float nextFire = 0.0F;

	// Called by GAME_MANAGER.BotUpdate every 0.1 seconds.
	public void BotUpdate() {
	  if(GAME_MANAGER.manager.gameState==GameState.Play) {
	    var head = GAME_MANAGER.manager.worm.segments[0].position;
	    var dist = Vector3.Distance(transform.position, head);
	    if(transform.name=="Victim") {
	      // Townsfolk within 15 units run straight away from the head along the ground, 0.4 units a
	      // call, 4 units a second.
	      if(dist <= 15f) {
	        var away = transform.position - head;
	        away.y = 0f;
	        transform.position += away.normalized * 0.4f;
	      }
	    } else {
	      transform.LookAt( new Vector3( head.x, transform.position.y, head.z ) );
	      // Gunslingers fire like the riflemen: within 30 units, while the worm jumps, every 0.45 to
	      // 1.5 seconds, at one of the first three segments.
	      if(dist <= 30f && GAME_MANAGER.manager.input.jumping && Time.time > nextFire) {
	        nextFire = Time.time + Random.Range( 0.45f, 1.5f );
	        var b = Instantiate( bullet, transform.position + transform.forward * 0.5f, transform.rotation );
	        b.transform.LookAt( GAME_MANAGER.manager.worm.segments[Random.Range(0,3)].position );
	        b.AddComponent<GAME_BULLET>();
	      }
	    }
	  }
	}
}
