/*
 * Shows offImage only while the toggle is off, checked at Start and on each ManageBackground call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleController : MonoBehaviour
{
    [SerializeField]
    private Toggle tog;
    public Image offImage;

	void Start ()
    {
        tog = GetComponent<Toggle>();
        ManageBackground();
    }

    public void ManageBackground()
    {
        offImage.enabled = !tog.isOn;
    }
}
