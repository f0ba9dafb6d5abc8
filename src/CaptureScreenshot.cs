/*
 * Saves a numbered PNG screenshot each time the trigger key is pressed, so consecutive captures
 * get distinct file names.
 */
using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{

    public int screenshotId;
    public KeyCode triggerKey;
    public string additionalInfo;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(triggerKey))
        {
            // For example, additionalInfo "menu" with id 3 writes
            // Screenshots/screenshot_menu_3.png.
            ScreenCapture.CaptureScreenshot("Screenshots/screenshot_"+ additionalInfo + "_" + screenshotId + ".png");
            screenshotId++;
        }
    }
}
