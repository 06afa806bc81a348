/*
 * Drives one ball-ball collision effect. launch stores the event, resets the clock and clears old
 * particles. Update follows the event's transform and adds a single sine bob in z over life
 * seconds, then holds.
 */
using UnityEngine;

public class RenderCollision : MonoBehaviour {

  public float life = 5.0f;

  BallGame.BEffectBallBallCollision particleEvent;
  float seconds;

	void Awake () {
	}

	void Update () {
    seconds = seconds + Time.deltaTime;
    seconds = Mathf.Min(seconds, life);
    Transform xf = gameObject.transform;
    particleEvent.transform.copyTo(xf);
    Vector3 pos = particleEvent.transform.p;
    // seconds is capped at life, so the bob ends at sin(2π) = 0; at life/4 the lift is +1 unit.
    pos.z += Mathf.Sin(seconds/life * 3.1415927f * 2.0f);
    xf.position = pos;
	}

  public void launch(BallGame.BEffectBallBallCollision pe) {
    particleEvent = pe;
    seconds = 0;
    Transform xf = gameObject.transform;
    pe.transform.copyTo(xf);
    ParticleSystem ps = GetComponent<ParticleSystem>();
    ps.Clear();
  }

  public bool isFinished() {
    return false;
  }
}
