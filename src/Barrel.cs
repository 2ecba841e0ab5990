/*
 * Barrel behaviour: registers itself with ControlGame on start and keeps collision sounds off for
 * the first two seconds. After that it plays a randomly pitched hit sound on Floor or
 * PlayerCollider contacts. On Explosion it records score and quest progress, hands the blast to a
 * Grenade component on the same object, then hides and freezes the barrel.
 */
using UnityEngine;
using System.Collections;

public class Barrel : MonoBehaviour
{
    public Type _type; // тип бочки 
    public enum Type
    {
        Normal, // обычная
        Explosion // взрывная
    }

    bool canSound; // может ли издавать звуки

    [SerializeField]
    private AudioSource sound; // Исходник звука

    [SerializeField]
    private float radius = 5;

    IEnumerator Start()
    {
        ControlGame.instance.SetBarrel(this); // добавляем бочку в лист
        // Start runs as a coroutine, so the sound flag turns on two seconds after registration and
        // impacts before then play nothing.
        yield return new WaitForSeconds(2);
        canSound = true;
    }

    void Update()
    {
        if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
        {
            // In ChangeBase mode pitch and roll are zeroed every frame while yaw is kept, holding
            // the barrel upright.
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }
    }

    // метод можно ли издавать звук. Неиграющий первые 2 секунды
    void OnCollisionEnter(Collision collision)
    {
        if (!canSound)
        {
            return;
        }

        if (collision.collider.gameObject.CompareTag("Floor") || collision.collider.gameObject.CompareTag("PlayerCollider"))
        {
            // Each accepted hit gets a pitch between 0.8 and 1.2.
            sound.pitch = Random.Range(0.8f, 1.2f);
            sound.Play();
        }
    }

    // Метод взрыва бочки 
    public void Explosion()
    {
        ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.ExplosionBarrel);
        ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.BarrelExplosion);
        // Requires a Grenade component on this object; GetComponent returns null otherwise and
        // starting its coroutine below throws.
        Grenade grenade = GetComponent<Grenade>();
        DailyQuest.Set(19);
        Quest.Set(TypeQuest.Type.DestroyBarrel);
        grenade.StartCoroutine(grenade.ExplosionBarrel(20, radius, 0.1f));
        // The barrel is hidden, loses its collider and stops simulating, and disabling this
        // component stops Update; the GameObject stays active, so the grenade coroutine keeps
        // running.
        GetComponent<Renderer>().enabled = false;
        GetComponent<MeshCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        enabled = false;
    }
}
