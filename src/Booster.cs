/*
 * Holds the data for one booster: its type, active flag, current and maximum charge, and two
 * display texts looked up by type when it is constructed. The two constructors differ only in that
 * one sets an initial charge; without it, charge starts at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Booster
{
    public enum BoosterType { Life, Timestop, Luck, LessOptions, NookedUp, Points };

    public BoosterType type;
    public bool active;
    public int charge;
    /// <summary>
    /// Only the charge-taking activation in BoosterController writes this, recording the amount
    /// just granted. The fixed-increment path leaves it unchanged.
    /// </summary>
    public int chargeLastAdded;
    public int maxCharge;

    public bool used = false;
    public string achievementName;
    public string confirmText;
    public bool announced = false;
    
    /// <summary>
    /// Every instance builds its own copies of these tables. Both constructors index them by type,
    /// so a type missing from either table would throw KeyNotFoundException; all six types are
    /// present.
    /// </summary>
    public Dictionary<BoosterType, string> achievementTexts = new Dictionary<BoosterType, string> { 
            { BoosterType.Life, "Life up!" },
            { BoosterType.Luck, "Lucky you!" },
            { BoosterType.Timestop, "Time is\non your side!" },
            { BoosterType.LessOptions, "Hints!" },
            { BoosterType.NookedUp, "Nooked up!"},
            { BoosterType.Points, "Points up!"} };

    public Dictionary<BoosterType, string> confirmTexts = new Dictionary<BoosterType, string> {
            { BoosterType.Life, "Tap to get a life" },
            { BoosterType.Luck, "Tap to get lucky" },
            { BoosterType.Timestop, "Tap to take time" },
            { BoosterType.LessOptions, "Tap to get hints" },
            { BoosterType.NookedUp, "Tap to gain power points"},
            { BoosterType.Points, "Tap to get points"}};

    public Booster(BoosterType Type, int Charge) {
        type = Type;
        active = false;
        charge = Charge;
        achievementName = achievementTexts[Type];
        confirmText = confirmTexts[Type];
        used = false;
    }

    public Booster(BoosterType Type)
    {
        type = Type;
        active = false;
        used = false;
        achievementName = achievementTexts[Type];
        confirmText = confirmTexts[Type];
    }

}
