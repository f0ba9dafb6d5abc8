/*
 * Fills a reward panel's texts, images and colour, shows it with confetti and a sound, then
 * notifies OnRewardAnnounce subscribers; Hide deactivates it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardAnnouncer : MonoBehaviour
{
    public Text announcementText;
    public Text chargeText;
    public Image backgroundImage;
    public Image iconImage;
    public Image iconContourImage;
    public Text confirmText;
    public GameObject confetti;

    public delegate void AnnounceEventHandler();
    public static event AnnounceEventHandler OnRewardAnnounce;
    
    public void Announce(string announcement, string charge, string confirm, Sprite icon, Sprite contour, Color rewardColor)
    {
        announcementText.text = announcement;
        confirmText.text = confirm;
        iconImage.sprite = icon;
        iconContourImage.sprite = contour;
        backgroundImage.color = rewardColor;
        // The charge is shown with a leading plus, so "5" reads "+5".
        chargeText.text = "+" + charge;
        gameObject.SetActive(true);

        // A new confetti copy is parented under the announcement text on every call and is not
        // removed here.
        Instantiate(confetti, announcementText.transform);

        SoundPlayer.Instance.Play("reward");

        if(OnRewardAnnounce != null)
        {
            OnRewardAnnounce();
        }
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
