/*
 * Responds to calls named after grapple moves by checking the Animator's current state on layer 0.
 * Load and unload swap the loaded and empty grapple models and play the grab sound.
 */
using UnityEngine;

public class DepotGrappleHelper : MonoBehaviour 
{
  public AudioSource GrabAudio;
  public AudioSource MovingAudio;
  
  public GameObject LoadedGrapple;
  public GameObject EmptyGrapple;

  private Animator _grapple;
  
  private void Start()
  {
    _grapple = GetComponent<Animator>();
  }
  
  void OnLoad()
  {
    if(_grapple.GetCurrentAnimatorStateInfo(0).IsName("Load"))
    {
      LoadedGrapple.SetActive(true);
      EmptyGrapple.SetActive(false);
      GrabAudio.Play();
    }
  }
  
  void OnUnload()
  {
    // Unloading also acts only in the Load state.
    if(_grapple.GetCurrentAnimatorStateInfo(0).IsName("Load"))
    {
      LoadedGrapple.SetActive(false);
      EmptyGrapple.SetActive(true);
      GrabAudio.Play();
    }
  }

  void OnMove()
  {
    // The moving sound runs from move to stop during Load, and from stop to move during Return.
    AnimatorStateInfo info = _grapple.GetCurrentAnimatorStateInfo(0);
    if(info.IsName("Load"))
      MovingAudio.Play();
    else if(info.IsName("Return"))
      MovingAudio.Stop();
  }

  void OnStop()
  {
    AnimatorStateInfo info = _grapple.GetCurrentAnimatorStateInfo(0);
    if(info.IsName("Load"))
      MovingAudio.Stop();
    else if(info.IsName("Return"))
      MovingAudio.Play();
  }
}
