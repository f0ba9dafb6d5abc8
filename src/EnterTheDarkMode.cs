/*
 * Fades the background camera color, edge-detection color and two material colors between a light
 * and a dark palette. SetMode stores the target mode and speed, and the next Update sees the
 * change, resets progress to zero, toggles the listed objects, then lerps every frame until
 * progress passes 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class EnterTheDarkMode : MonoBehaviour
{
    /// <summary>
    /// Starts at 1 so no fade runs at startup, and Start copies mode into previousMode so the
    /// initial mode is not treated as a change.
    /// </summary>
    private float transitionProgress = 1;

    [Header("Background colors")]
    public Color lightBgColor;
    public Color darkBgColor;

    [Header("Shape edge colors")]
    public Color lightEdgeColor;
    public Color darkEdgeColor;

    [Header("Frame border colors")]
    public Color lightFrameColor;
    public Color darkFrameColor;

    [Header("Frame vertice colors")]
    public Color lightVerticeColor;
    public Color darkVerticeColor;

    public float transitionSpeed;

    public enum Mode 
    {
        LIGHT,
        DARK
    };

    private Mode previousMode;
    private Mode mode;

    public Camera bgCamera;
    public EdgeDetectionColor edgeDetection;

    public Material frameBorderMaterial;
    public Material frameVerticeMaterial;

    public GameObject[] objectsToDisableInDarkMode;

    void Start() {
        previousMode = mode;
    }
        
    void Update()
    {
        WatchModeChange();
        
        // Progress grows before lerping and Color.Lerp clamps above 1, so the last step lands on
        // the target color; at speed 2 and 60 fps the fade takes about 30 frames.
        if (transitionProgress <= 1) {
            transitionProgress += Time.deltaTime * transitionSpeed;
            switch (mode) {
                case Mode.LIGHT:
                    bgCamera.backgroundColor = Color.Lerp(darkBgColor, lightBgColor, transitionProgress);
                    edgeDetection.edgesColor = Color.Lerp(darkEdgeColor, lightEdgeColor, transitionProgress);
                    frameBorderMaterial.color = Color.Lerp(darkFrameColor, lightFrameColor, transitionProgress);
                    frameVerticeMaterial.color = Color.Lerp(darkVerticeColor, lightVerticeColor, transitionProgress);
                    break;
                case Mode.DARK:
                    bgCamera.backgroundColor = Color.Lerp(lightBgColor, darkBgColor, transitionProgress);
                    edgeDetection.edgesColor = Color.Lerp(lightEdgeColor, darkEdgeColor, transitionProgress);
                    frameBorderMaterial.color = Color.Lerp(lightFrameColor, darkFrameColor, transitionProgress);
                    frameVerticeMaterial.color = Color.Lerp(lightVerticeColor, darkVerticeColor, transitionProgress);
                    break;

            }
        }
    }

    /// <summary>
    /// Nothing changes until the next Update, and the speed stays stored for later fades.
    /// </summary>
    public void SetMode(Mode m, float speed) {
        transitionSpeed = speed;
        mode = m;
    }

    private void WatchModeChange() {
        if (mode != previousMode) {
            transitionProgress = 0;

            previousMode = mode;

            // Objects switch at the start of the fade, not when it finishes.
            foreach (var obj in objectsToDisableInDarkMode) {
                if (mode == Mode.LIGHT) {
                    obj.SetActive(true);
                } else {
                    obj.SetActive(false);
                }
            }
        }
    }
}
