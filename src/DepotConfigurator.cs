/*
 * Shows or hides depot parts by ownership and fades depot sounds toward a set volume.
 * SetProperties activates each named child of an entry only when that entry is owned, and Update
 * moves the volume toward the target set by SetSoundVolume.
 */
using UnityEngine;

public class DepotConfigurator : MonoBehaviour 
{
  public AudioSource[] DepotAudios;

  float _sfxvolume;
  float _sfxcurvolume;

  public void SetProperties(DepotProperties[] props)
  {
    foreach(DepotProperties p in props)
    {
      if(p.ObjectName == null)
        continue;
      if(p.ObjectName.Length == 0)
        continue;
        
      foreach(string n in p.ObjectName)
      {
        Transform t = SSTools.FindChildTransform(n, transform, true);
        t.gameObject.SetActive(p.Owned);
      }
    }
  }

  public void SetSoundVolume(float vol)
  {
    _sfxvolume = vol;
  }

  public void PlayAudio(bool play)
  {
    foreach(AudioSource src in DepotAudios)
      src.Play();
  }
  
  void Update()
  {
    if(_sfxcurvolume != _sfxvolume)
    {
      if(_sfxcurvolume < _sfxvolume)
      {
        // The step grows with Time.time: for target 0.8 at 10 s it is 0.008 per frame, clamped at
        // the target.
        _sfxcurvolume += Time.time * _sfxvolume / 1000.0f;
        if(_sfxcurvolume > _sfxvolume)
          _sfxcurvolume = _sfxvolume;
      
        ApplyVolume(_sfxcurvolume);
      }
      else
      {
        _sfxcurvolume -= Time.time * _sfxcurvolume / 1000.0f;
        if(_sfxcurvolume < _sfxvolume)
          _sfxcurvolume = _sfxvolume;
      
        ApplyVolume(_sfxcurvolume);
      }
    }
  }
  
  void ApplyVolume(float vol)
  {
    foreach(AudioSource src in DepotAudios)
    {
      // Sources play at half the ramped volume.
      src.volume = vol / 2.0f;
    }
  }
}
