/*
 * Spawns a shape prefab as a child and, when rotatable, plays a sound and either rotates the
 * parent at once or hands the angle to the rotator for an animated turn, which Update advances
 * after StartTransition.
 */
using UnityEngine;

public class ShapeSpawner : MonoBehaviour
{
    GameObject shape;
    public bool isRotatable = false;
    Animator anim;
    /// <summary>
    /// Starting above 1 keeps Update idle until StartTransition resets it.
    /// </summary>
    float transitionProgress = 1.1f;
    public bool animateRotation = false;
    public SolutionCubeRotator rotator;
    float transitionTimeElapsed;
    public float transitionTime;
    public float transitionDelay;
    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void ClearShape()
    {
        if(shape != null)
        {
            Destroy(shape);
        }
    }

    public void SpawnShape(GameObject s, Vector3 r)
    {
        if(anim != null)
        {
            anim.SetTrigger("ShapeEnter");
        }
        shape = Instantiate(s, transform);
        if(isRotatable)
        {
            SoundPlayer.Instance.Play("shape-change");
            if(!animateRotation)
            {
                transform.parent.Rotate(r);
            }
            else{
                rotator.SetAngle(r);
            }
        }
    }

    public void StartTransition()
    {
        transitionProgress = 0;
        transitionTimeElapsed = 0;
    }
    public void StartTransitionDelayed()
    {
        Invoke(nameof(StartTransition), transitionDelay);
    }
    void Update()
    {
        if(animateRotation && transitionProgress <= 1)
        {
            transitionTimeElapsed += Time.deltaTime;
            // With transitionTime 0.5, 0.25 s elapsed gives 0.5; the final frame can pass the
            // rotator a value above 1.
            transitionProgress =  transitionTimeElapsed / transitionTime;
            rotator.UpdateTransition(transitionProgress);
        }
    }
}
