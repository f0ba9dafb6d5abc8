/*
 * Makes a UI Text briefly grow when its content changes. In Start it subscribes one handler to the
 * event chosen by animationTrigger, and OnDestroy removes that same handler. When the handler runs
 * and the text differs from the last value it saw, the font grows by textBulgeAmount. A delayed
 * call then shrinks it back by the same amount after textBulgeTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontBulge : MonoBehaviour
{
    Text text;
    string textValue;
    public int textBulgeAmount = 2;
    public float textBulgeTime = 0.2f;
    /// <summary>
    /// None subscribes to nothing, so the component does nothing unless TriggerTextBulge is called
    /// directly.
    /// </summary>
    public AnimationTrigger animationTrigger;

    void Start()
    {
        text = GetComponent<Text>();
        textValue = text.text;

        switch (animationTrigger)
        {
            case AnimationTrigger.OnScoreChange:
                GameManager.OnScoreChange += TriggerTextBulge;
                break;

            case AnimationTrigger.OnBoosterUIUpdate:
                UIManager.OnBoosterUIUpdate += TriggerTextBulge;
                break;

            default:
                break;
        }
    }

    public void TriggerTextBulge(string message, GameManager.GameData eventData)
    {
        // Events that leave the text unchanged do nothing; for example, fontSize 40 with amount 2
        // becomes 42, then returns to 40 after 0.2 seconds.
        if (textValue != text.text)
        {
            textValue = text.text;
            text.fontSize += textBulgeAmount;
            // Invoke looks the method up by its string name, so renaming ResetTextBulge breaks the
            // reset without a compile error.
            Invoke("ResetTextBulge", textBulgeTime);
        }
    }

    /// <summary>
    /// Parameterless form of the same logic, for callers whose signature has no arguments.
    /// </summary>
    public void TriggerTextBulge()
    {
        if (textValue != text.text)
        {
            textValue = text.text;
            text.fontSize += textBulgeAmount;
            Invoke("ResetTextBulge", textBulgeTime);
        }
    }

    void ResetTextBulge()
    {
        text.fontSize -= textBulgeAmount;
    }

    void OnDestroy()
    {
        switch (animationTrigger)
        {
            case AnimationTrigger.OnScoreChange:
                GameManager.OnScoreChange -= TriggerTextBulge;
                break;

            case AnimationTrigger.OnBoosterUIUpdate:
                UIManager.OnBoosterUIUpdate -= TriggerTextBulge;
                break;

            default:
                break;
        }
    }

    public enum AnimationTrigger
    {
        None,
        OnScoreChange,
        OnBoosterUIUpdate
    }
}
