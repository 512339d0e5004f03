/*
 * Switches a hospital between open and closed, moving the door animator's Open flag and the
 * interior's visibility together, and shows or hides its marker particle.
 */
using UnityEngine;

public class IWHospital : IWAsset
{
    public GameObject Interior;
    public GameObject HospitalParticle;
    public Animator DoorAnimator;
    public Transform Spawn;

    public void OpenDoor()
    {
        DoorAnimator.SetBool("Open", true);
        Interior.SetActive(true);
    }

    public void CloseDoor()
    {
        DoorAnimator.SetBool("Open", false);
        Interior.SetActive(false);
    }

    public void ShowParticle(bool show)
    {
        // Hiding sets the render mode to None instead of stopping the particle system, and the
        // child mesh is disabled as well, so the whole marker vanishes.
        ParticleSystem p = HospitalParticle.GetComponent<ParticleSystem>();
        ParticleSystemRenderer psr = p.GetComponent<ParticleSystemRenderer>();
        psr.renderMode = show ? ParticleSystemRenderMode.Mesh : ParticleSystemRenderMode.None;

        MeshRenderer mr = HospitalParticle.GetComponentInChildren<MeshRenderer>();
        mr.enabled = show;
    }
}
