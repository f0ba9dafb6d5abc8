/*
 * Shows and hides the level type announcement. Announce clears any previous animation, sets the
 * text, clones the matching animation into the container, hides the frame and raises a static
 * event. Hide restores the frame and hides both this object and the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTypeChangeUIController : MonoBehaviour
{

    public delegate void LevelTypeChangeEventHandler();
    /// <summary>
    /// Static, so handlers stay registered independently of any instance.
    /// </summary>
    public static event LevelTypeChangeEventHandler OnLevelTypeChangeAnnounce;

    public GameObject animationContainer;
    public GameObject matchAnimation;
    public GameObject joinAnimation;

    public GameObject levelTypeTextContainer;
    public Text levelText;

    public GameObject frame;

    private void InstantiateAnimation(GameObject animationObject)
    {
        Instantiate(animationObject, animationContainer.transform);
    }

    public void Announce(LevelType levelType)
    {
        DestroyAnimation();
        switch (levelType)
        {
            case LevelType.Match:
                levelText.text = "MATCH\nSHAPES";
                InstantiateAnimation(matchAnimation);
                break;
            case LevelType.MatchFast:
                // MatchFast reuses the Match animation.
                levelText.text = "MATCH FAST";
                InstantiateAnimation(matchAnimation);
                break;
            case LevelType.Join:
                levelText.text = "JOIN\nSHAPES";
                InstantiateAnimation(joinAnimation);
                break;
        }
        gameObject.SetActive(true);
        levelTypeTextContainer.SetActive(true);
        frame.SetActive(false);
        if (OnLevelTypeChangeAnnounce != null)
        {
            OnLevelTypeChangeAnnounce();
        }
    }

    public void Hide()
    {
        frame.SetActive(true);
        gameObject.SetActive(false);
        levelTypeTextContainer.SetActive(false);
        DestroyAnimation();
    }

    private void DestroyAnimation()
    {
        // Destroy is deferred to the end of the frame, so children can be removed while iterating
        // the transform.
        foreach (Transform child in animationContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
