using System.Collections;
using System.Linq;

using UnityEngine;

public class PatternCompleteEffect : MonoBehaviour
{
  private void OnWinFeedbackStarted()
  {
    this.StartCoroutine(this.StopEffect());
  }

  private void OnScreenTransitionOut()
  {
    this.StartCoroutine(this.StopEffect());
  }

  private IEnumerator StopEffect()
  {
    // Get all the particle systems in the effect and stop them from further emission.
    var particles = this.GetComponentsInChildren<ParticleSystem>();
    for (int i = 0; i < particles.Length; ++i)
    {
      var ps = particles[i];
      ps.Stop();
    }

    // Stop only halts emission. The object stays until the particles already emitted have died
    // out.
    while (this.GetComponentsInChildren<ParticleSystem>().Any(ps => ps.IsAlive()))
    {
      yield return 0;
    }

    Destroy(this.gameObject);
  }
}
