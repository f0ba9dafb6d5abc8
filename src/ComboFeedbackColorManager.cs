/*
 * Recolours this object's Image to the colour at the current combo stage index whenever
 * ComboController reports a stage change. If the stage is past the end of levelColors, the
 * previous colour stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboFeedbackColorManager : MonoBehaviour
{
    public ComboController combo;
    public Color[] levelColors;

    private void Start() {
        ComboController.OnComboBarStageChange += SetColor;
    }

    private void OnDestroy() {
        ComboController.OnComboBarStageChange -= SetColor;
    }

    private void SetColor() {
        if (combo.comboLevelStage < levelColors.Length) {
            GetComponent<Image>().color = levelColors[combo.comboLevelStage];
        }
    }
}
