/*
 * Plays game sound effects through one component that other code reaches via the static Instance
 * set in Awake. Named effects play on the object's own AudioSource, while combo-bar levels use a
 * second AudioSource added at runtime so its pitch can change without touching the first. Mute
 * state goes to both sources and is saved to PlayerPrefs under SoundMute, and SetSoundEnabled also
 * reports it to analytics.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SoundPlayer : MonoBehaviour
{
	private AudioSource player;

	public static SoundPlayer Instance;

	public bool mute;
	public Toggle soundToggle;

	public AudioClip rotateStart;
	public AudioClip rotateStop;

	public AudioClip error;
	public AudioClip shapeChange;
	public AudioClip reward;
	public AudioClip timer;

	public AudioClip[] comboBarLevels;

	private AudioSource comboPlayer;

	private void Awake()
	{
		Instance = this;
		player = GetComponent<AudioSource>();
		comboPlayer = gameObject.AddComponent<AudioSource>();
	}
	
	void Start ()
	{
	}

	public void Play(string name)
	{
		player.PlayOneShot(GetClip(name));
	}

	public void PlayComboBarLevel(int level)
	{
		comboPlayer.pitch = 1.0f;
		if (level > comboBarLevels.Length)
		{
			// Levels past the end of the clip array reuse the last clip and rise 0.05 in pitch per
			// extra level: with 5 clips, level 7 plays index 4 at pitch 1.1.
			comboPlayer.pitch = 1.0f + 0.05f * (level - comboBarLevels.Length);
		}
		comboPlayer.PlayOneShot(comboBarLevels[Mathf.Min(level, comboBarLevels.Length)-1]);
	}

	private AudioClip GetClip(string name)
	{
		AudioClip c = null;

		switch (name)
		{
			case "rotate-start":
				c = rotateStart;
				break;
			case "rotate-stop":
				c = rotateStop;
				break;
			case "error":
				c = error;
				break;
			case "shape-change":
				c = shapeChange;
				break;
			case "reward":
				c = reward;
				break;
			case "timer":
				c = timer;
				break;
		}

		return c;
	}

	public void ToggleMute()
	{
		mute = !mute;
		player.mute = mute;
		comboPlayer.mute = mute;
		PlayerPrefs.SetInt("SoundMute", mute ? 1 : 0);
	}

	public void SetMute(bool state)
	{
		mute = state;
		player.mute = mute;
		comboPlayer.mute = mute;
		// The toggle shows sound on, so it is flipped only when it still matches mute.
		if (soundToggle.isOn == mute)
		{
			soundToggle.isOn = !mute;
		}
		PlayerPrefs.SetInt("SoundMute", mute ? 1 : 0);
	}

	public void SetSoundEnabled(bool state)
	{
		SetMute(!state);

		if (state == true)
		{
			AnalyticsEventManager.Instance.Dispatch("sound_state_changed", new Firebase.Analytics.Parameter[] { new Firebase.Analytics.Parameter("state", 1L) });
		}
		else
		{
			AnalyticsEventManager.Instance.Dispatch("sound_state_changed", new Firebase.Analytics.Parameter[] { new Firebase.Analytics.Parameter("state", 0L) });
		}
	}
}
