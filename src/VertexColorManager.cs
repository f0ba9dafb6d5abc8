/*
 * While an animation is playing, copies the public color field into the material's _Color every
 * frame, so changes to that field tint the object. PlayAnimationLoop keeps going until
 * StopNextLoop is called, while PlayAnimationOneShot stops after one pass. OnAnimationFinished,
 * when called at the end of a pass, stops the copying and deactivates the object only if stopping
 * was requested.
 */
using UnityEngine;

public class VertexColorManager : MonoBehaviour
{
    public Color color;
    private Renderer rend;

    private Animator anim;

    private bool animationPlaying;
    private bool stopNextLoop;

    private void Awake()
    {
        rend = GetComponent<Renderer>();
        anim = GetComponent<Animator>();
        color = rend.material.color;
    }

    private void Update()
    {
        if (animationPlaying)
        {
            rend.material.SetColor("_Color", color);
        }
    }

    public void PlayAnimationLoop()
    {
        gameObject.SetActive(true);
        anim.Play("IndicateUI", -1, 0);
        stopNextLoop = false;
        animationPlaying = true;
    }

    public void PlayAnimationOneShot()
    {
        gameObject.SetActive(true);
        anim.SetTrigger("Click");
        stopNextLoop = true;
        animationPlaying = true;
    }

    public void OnAnimationFinished()
    {
        if (stopNextLoop)
        {
            animationPlaying = false;
            gameObject.SetActive(false);
        }
    }

    public void StopNextLoop()
    {
        stopNextLoop = true;
    }
}
