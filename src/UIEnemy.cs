/*
 * Loads the EnemyGun/Gun_{type}_{level} prefab for the scene's EnemyController, parents it under
 * spawn[type] and shows that level's features.
 */
using UnityEngine;

public class UIEnemy : MonoBehaviour {
    [SerializeField] private Transform[] spawn;
    void Start() {
        // spawn needs one entry for each gun type index.
        GameObject gun = Instantiate(Resources.Load("EnemyGun/Gun_" + FindObjectOfType<EnemyController>().typeGun + "_" + FindObjectOfType<EnemyController>().levelGun), spawn[FindObjectOfType<EnemyController>().typeGun]) as GameObject;
        UIMenu.instance.SetGunFeaturesEnemy(FindObjectOfType<EnemyController>().levelGun);
    }
}
