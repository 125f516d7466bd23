/*
 * Moves a projectile while main_engine.ispaljenaStrela is set, steering it with keys or
 * Joystick.position and tilting strelaObj to match. A short ray ahead detects "tower" or "animal"
 * hits, which stop it, play zvukPogodka, clear the shared flag and destroy it after 1.5 seconds.
 * Leaving the bounds clears the flag and destroys it at once.
 */
using UnityEngine;

public class StrelaAI : MonoBehaviour {
	
	public GameObject strelaObj;
	
	public AudioClip whooshZvuk;
	
	public float speed;
	
	public AudioClip zvukPogodka;
	

	void Start () {
		// Read once, so later changes to main_engine.strelaSpeed do not affect a projectile
		// already in flight.
		speed = main_engine.strelaSpeed;
		GetComponent<AudioSource>().PlayOneShot(whooshZvuk);
	}
	

	void Update (){

		if(main_engine.ispaljenaStrela){
		RaycastHit hit;
			// Local Vector3.left equals -transform.right, so the 0.2-unit ray points along the
			// direction of travel.
			if(Physics.Raycast(transform.position, -transform.right, out hit, 0.2f)){
                  OnEnter(hit.collider);

            }
		
		// Not scaled by Time.deltaTime, so the distance covered per second depends on frame rate.
		transform.Translate(Vector3.left * speed);
		
		if ((Input.GetKey("a"))||(Joystick.position.x < 0)){
			transform.Translate(-Vector3.forward * speed);
			strelaObj.transform.Rotate(0,-Time.deltaTime*2,0);
		}

		if ((Input.GetKey("d"))||(Joystick.position.x > 0)){
			transform.Translate(Vector3.forward * speed);
			strelaObj.transform.Rotate(0,Time.deltaTime*2,0);
		}
		
		if ((Input.GetKey("w"))|| (Joystick.position.y > 0)){
			transform.Translate(Vector3.up * speed);
			strelaObj.transform.Rotate(0,0,-Time.deltaTime*4);
		}
		
		if ((Input.GetKey("s"))||(Joystick.position.y < 0)){
			transform.Translate(-Vector3.up * speed);
			strelaObj.transform.Rotate(0,0,Time.deltaTime*4);
		}
		}
		// Checked even after a hit, when the flag is already false.
		if((transform.position.z > -49)||(transform.position.y < 4)){
			UnistavanjeStrele();
		}
	}

	void OnEnter(Collider collision){
	if(collision.gameObject.tag=="tower"){
    	GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().PlayOneShot(zvukPogodka);
    	// Clearing the flag stops the Update block, so the hit is handled once while the sound
    	// plays.
    	main_engine.ispaljenaStrela = false;
		speed=0;
		Destroy(gameObject,1.5f);
    }
	
	if(collision.gameObject.tag=="animal"){
    		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().PlayOneShot(zvukPogodka);
    		main_engine.ispaljenaStrela = false;
		speed=0;
		// Hides the mesh, since the object stays for 1.5 seconds.
		strelaObj.GetComponent<Renderer>().enabled = false;
		Destroy(gameObject,1.5f);
    			collision.gameObject.SendMessage("Pogodjen");     			
    		}
	}
	
	void UnistavanjeStrele(){
		main_engine.ispaljenaStrela =false;
		Destroy(gameObject);
	}
}
