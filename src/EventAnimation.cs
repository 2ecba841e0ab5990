/*
 * Relays animation events to the serialized bomb timer and laser: firing the bomb, switching the
 * laser on and off, and ending it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventAnimation : MonoBehaviour {
    [SerializeField]TimerBomb timerBomb;
    [SerializeField]TimerLaser laser;

    public void SoundExplosion(){
        timerBomb.Fire();
    }

    public void LaserFire(){
        laser.Fire(true);
    }

    public void LaserEnd(){
        laser.Fire(false);
    }

    public void LaserDestroy(){
        laser.End();
    }
}
