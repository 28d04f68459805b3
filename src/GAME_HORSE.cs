/*
 * Drives a horse rider that keeps pushing forward through its rigidbody while turning toward the
 * worm's first segment, dragging a spawned cart behind it if it became a bomber at start. Bombers
 * lob bombs from within 20 units every 1.5 to 4.5 seconds; others fire bullets from within 30
 * units only while the manager's input reports jumping.
 */
using UnityEngine;

public class GAME_HORSE : MonoBehaviour {

//GAME HORSE
public Rigidbody rbody;
public Transform target;
public GameObject bullet;
public GameObject bomb;
public GameObject cart;
private float nextFire = 0.0F;
public Transform myCart;
public bool bomber;

	// Use this for initialization
	void Start () {
	  target = GAME_MANAGER.manager.worm.segments[0];
	  // The int overload excludes the maximum, so r runs from -10 to 9 and ten of twenty values
	  // make a bomber with a cart.
	  int r = Random.Range(-10,10);
	  if(r>=0) {
	    bomber = true;
	    GameObject c = Instantiate( cart, transform.position, transform.rotation );
	    myCart = c.transform;
	  }
	}

	public void Update() {
	  rbody.AddForce( transform.forward * 22f * Time.deltaTime, ForceMode.Impulse );
	  if(myCart) {
	    myCart.transform.position = Vector3.Lerp( myCart.transform.position, transform.position, 3f * Time.deltaTime);
	    var targetDir = transform.position - myCart.transform.position;
            var targetRotation = Quaternion.LookRotation(targetDir);
	    myCart.rotation = Quaternion.Slerp(myCart.rotation, targetRotation, 6f * Time.deltaTime);
	  }
	  	if ( target != null ) { 
		   Vector3 targetLocalPos = transform.InverseTransformPoint( target.position );
		   // Signed angle to the target around the local up axis; a target directly to the right
		   // gives 90, turning 45 degrees per second at this rate.
		   float targetAngle = Mathf.Atan2( targetLocalPos.x, targetLocalPos.z ) * Mathf.Rad2Deg;   
		   transform.Rotate(0, targetAngle * 0.5f * Time.deltaTime,0);
		  var dist = Vector3.Distance(transform.position, GAME_MANAGER.manager.worm.segments[0].position);
		  if(!bomber) {
		   if(dist <= 30f) {
		     if(GAME_MANAGER.manager.input.jumping) {
		        if (Time.time > nextFire) {
		            nextFire = Time.time + Random.Range( 0.45f, 1.5f );
		            Shoot();
		        }
		     }
		   }
		  } else {
		   if(dist <= 20f) {
		           if (Time.time > nextFire) {
		            nextFire = Time.time + Random.Range( 1.5f, 4.5f );
		            Shoot();
		        }
		   }
		  }
	  	}
	}
	
	public void Shoot() {
		if(bomber) {
		var b = Instantiate( bomb, transform.position + transform.forward * 0.5f + transform.up * 1.4f, transform.rotation );
		Vector3 direction = (GAME_MANAGER.manager.worm.segments[0].position - transform.position).normalized;
		b.GetComponent<Rigidbody>().AddForce( direction * 350f * Time.fixedDeltaTime, ForceMode.Impulse );
		} else {
		var b = Instantiate( bullet, transform.position + transform.forward * 0.5f, transform.rotation );
		// Aims at one of the first three segments.
		b.transform.LookAt( GAME_MANAGER.manager.worm.segments[Random.Range(0,3)].position );
		b.gameObject.AddComponent<GAME_BULLET>();
		}
	}
}
