/*
 * Hides any coin that touches the obstacle. When _damage_me is called, it plays the optional
 * particles and hides only the sprite.
 */
using UnityEngine;

public class _obstacle_collider : MonoBehaviour {

	public ParticleSystem _particles;
	
	void OnCollisionEnter2D(Collision2D  coll){
		
		if(coll.gameObject.tag == "Coin"){
			
			coll.gameObject.SetActive(false);
			
		}
		
	}
	
	public void _damage_me(){
		
		if(_particles){
			
			_particles.Play();
			
		}
		
		GetComponent<SpriteRenderer>().enabled = false;
		
	}
}
