/*
 * Alternates a Text's colour between color1 and color2 every flipSpeed seconds, starting from
 * color1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboTextController : MonoBehaviour
{
    public Color color1;
    public Color color2;
    public float flipSpeed;
    private Text text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
        text.color = color1;
        InvokeRepeating("FlipColor", 0f, flipSpeed);
    }

    void FlipColor() {
        // Any colour other than color1, including one set elsewhere, flips back to color1.
        if (text.color == color1){
            text.color = color2;
        } else
        {
            text.color = color1;
        }
    }
}
