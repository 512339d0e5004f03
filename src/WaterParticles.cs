/*
 * Collects the collision points of water particles that hit this object and averages them into
 * HitLocation. HitCount is set to the number of hits, and Update lowers it by one per frame so it
 * reaches zero after the spray stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterParticles : MonoBehaviour {

	private ParticleSystem _ParticleSystem;
	private Vector3 _averageHitLocation;
	private int _hitCount;

	List<ParticleCollisionEvent> _CollisionEvents = new List<ParticleCollisionEvent>();
	
	public Vector3 HitLocation
	{
		get { return _averageHitLocation; }
	}

	public int HitCount
	{
		get { return _hitCount; }
	}

	void Update()
	{
		// Decays by one per frame, so a collision with 5 events keeps HitCount above zero for the
		// next four frames unless it is refreshed.
		if (_hitCount > 0)
		{
			_hitCount--;
		}
	}
	
	void OnParticleCollision(GameObject other) {
		
		_ParticleSystem = other.GetComponent<ParticleSystem>();
        
		//No guarantee we'll get a hit event every frame, but we'll at least go long enough to refresh our smoke position.
        _hitCount = _ParticleSystem.GetCollisionEvents(gameObject, _CollisionEvents);
		
		//Calculate the average of all our hits so we don't get jerky particle motions.
		Vector3 averageHit = Vector3.zero;
		
		for (int i = 0; i < _hitCount; i++)
		{
			ParticleCollisionEvent e = _CollisionEvents[i];
			averageHit += e.intersection;
		}
		
		_averageHitLocation = averageHit/_hitCount;
	}
}
