/*
 * Renders a child mirror camera by hand every UpdateRate frames while the mirror is on screen. The
 * first render is staggered by CameraStartSeed, and a render is skipped unless the main camera
 * faces against the mirror's up axis.
 */
using UnityEngine;

public class VehicleMirror : MonoBehaviour {
	
	bool _initialized;
	int _nextFrame;
	bool _visible;
	
	public int UpdateRate = 1;
	
	Camera _camera;
	Transform _transf;
	
	public int CameraStartSeed = 1;
	
	void Start(){
		_camera = GetComponentInChildren<Camera>();
		_camera.enabled=false;
		
		_transf = transform;
	}
	
	void Update(){
		if(!_visible)
			return;
		
		if(LocalPlayer.Instance().GameQuality == Quality.eLow){
			gameObject.SetActive(false);
			return;	
		}
		
		// Restarts on each OnBecameVisible and waits for a frame divisible by CameraStartSeed.
		if(!_initialized && Time.frameCount % CameraStartSeed == 0){
			_initialized = true;
			_nextFrame = Time.frameCount + UpdateRate;
		}
		
		if(Time.frameCount == _nextFrame){
			
			if(Vector3.Angle(_transf.up,Camera.main.transform.forward) > 110)
				_camera.Render();
			_nextFrame = Time.frameCount + UpdateRate;
		}
	}
	
	void OnBecameVisible(){
		_visible = true;
		_initialized=false;
	}
	
	void OnBecameInvisible(){
		_visible = false;
	}
	
}
