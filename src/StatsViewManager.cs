/*
 * Each time the object is enabled, it reads lifetime counters from PlayerPrefs and fills four
 * texts, deriving average score per game and average seconds per completed level.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsViewManager : MonoBehaviour
{
    public Text personalBest;
    public Text gamesPlayed;
    public Text averageScore;
    public Text averageTimePerLevel;

    private void OnEnable()
    {
        int pb = PlayerPrefs.GetInt("PersonalBest", 0);
        int gp = PlayerPrefs.GetInt("GamesPlayed", 0);
        int ls = PlayerPrefs.GetInt("LifetimeScore", 0);
        int tcl = PlayerPrefs.GetInt("TotalCompletedLevels", 0);
        float tclt = PlayerPrefs.GetFloat("TotalCompletedLevelTime", 0);

        // Zero games or levels show 0 instead of dividing; 3 games scoring 250 in total show 83.3.
        float aScore = gp > 0 ? ((float)ls / gp) : 0;
        float aTPL = tcl > 0 ? tclt / tcl : 0;

        personalBest.text = pb.ToString();
        gamesPlayed.text = gp.ToString();
        averageScore.text = aScore.ToString("0.#");
        averageTimePerLevel.text = aTPL.ToString("0.#") + "s";
    }
}
