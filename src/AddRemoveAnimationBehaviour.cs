/*
 * Plays the entry animation trigger on start and destroys its own object when Remove is called.
 */
using UnityEngine;

public class AddRemoveAnimationBehaviour : MonoBehaviour
{
    void Start() {
        GetComponent<Animator>().SetTrigger("ShapeEnter");
    }

    public void Remove() {
        Destroy(gameObject);
    }
}
