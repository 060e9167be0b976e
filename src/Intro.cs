/*
 * Plays particle effects on demand: each public method starts every ParticleSystem on one assigned
 * GameObject or its active descendants.
 */
using UnityEngine;

public class Intro : MonoBehaviour {

  public GameObject particlesFx1;
  public GameObject particlesFx2;

  public void StartParticlesFx1()
  {
    foreach (var particles in particlesFx1.GetComponentsInChildren<ParticleSystem>())
    {
      particles.Play();
    }
  }

  public void StartParticlesFx2()
  {
    foreach (var particles in particlesFx2.GetComponentsInChildren<ParticleSystem>())
    {
      particles.Play();
    }
  }
}
