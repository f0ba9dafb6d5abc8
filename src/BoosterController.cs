/*
 * Keeps one Booster per type, adds charge when boosters are activated, and tracks the active ones
 * in a separate list. After each activation that list is broadcast through the static
 * OnBoosterChange event. InitBoosters creates both lists and must run before any other call. The
 * AchievementPools component on the same object supplies the pool-based picks. ChargeDown spends
 * charge, deactivates a booster at zero or below, and pushes the active list to UIManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoosterController : MonoBehaviour
{
    private List<Booster> boosters;
    public List<Booster> activeBoosters;
    public delegate void BoosterEventHandler(List<Booster> boosters);
    /// <summary>
    /// The event is static, so subscribers hear every controller instance, and they receive the
    /// live activeBoosters list rather than a copy.
    /// </summary>
    public static event BoosterEventHandler OnBoosterChange;

    private AchievementPools achievementPools;

    private void Awake()
    {
        achievementPools = GetComponent<AchievementPools>();
    }

    public void InitBoosters() {
        boosters = new List<Booster>();
        activeBoosters = new List<Booster>();
        // Every enum value gets a booster here, so GetBooster finds each type unless RemoveBooster
        // has since taken it out.
        foreach (Booster.BoosterType type in System.Enum.GetValues(typeof(Booster.BoosterType))) {
            CreateBooster(type);
        }
    }

    public bool ContainsBooster(Booster.BoosterType type) {
        return boosters.Exists(b => b.type == type);
    }

    /// <summary>
    /// A type that already exists is ignored, which keeps at most one booster per type; the charge
    /// overload follows the same rule.
    /// </summary>
    public void CreateBooster(Booster.BoosterType type) {
        if (!ContainsBooster(type))
        {
            Booster booster = new Booster(type);
            boosters.Add(booster);
        }
    }

    public void CreateBooster(Booster.BoosterType type, int charge) {
        if (!ContainsBooster(type))
        {
            Booster booster = new Booster(type, charge);
            boosters.Add(booster);
        }
    }

    /// <summary>
    /// Find returns null for an absent type, and List.Remove(null) then returns false, so removing
    /// a missing type changes nothing.
    /// </summary>
    public void RemoveBooster(Booster.BoosterType type) {
        boosters.Remove(boosters.Find(b => b.type == type));
    }

    public Booster GetBooster(Booster.BoosterType type) {
        return boosters.Find(b => b.type == type);
    }

    public List<Booster> GetInactiveBoosters() {
        return boosters.Where(b => b.active == false).ToList();
    }

    /// <summary>
    /// When every booster is already active, Random.Range(0, 0) returns 0 and indexing the empty
    /// list throws.
    /// </summary>
    public void ActivateRandomInactiveBooster() {
        // use linq Where to find all boosters where active == false;
        List<Booster> inactiveBoosters = GetInactiveBoosters();

        // pick an item at random from the list;
        int randomIndex = Random.Range(0, inactiveBoosters.Count);
        ActivateBooster(inactiveBoosters[randomIndex]);
    }
    
    public void ActivateRandomBooster()
    {
        int randomIndex = Random.Range(0, boosters.Count);
        ActivateBooster(boosters[randomIndex]);
    }

    /// <summary>
    /// This overload uses fixed increments: Life and NookedUp gain 1, Timestop and Luck gain 3, and
    /// LessOptions is reset to 5 of 7. Points has no case, so it only logs from default, yet it is
    /// still marked active and listed.
    /// </summary>
    public void ActivateBooster(Booster b) {
        b.active = true;
        b.announced = false;
        

        switch (b.type) {
            case Booster.BoosterType.Life:
                b.charge++;
                break;
            case Booster.BoosterType.Timestop:
                b.charge += 3;
                break;
            case Booster.BoosterType.Luck:
                b.charge += 3;
                break;
            case Booster.BoosterType.LessOptions:
                b.maxCharge = 7; // 7 is the maximum possible number of options in a puzzle
                b.charge = 5; // remove two options to start, looks cooler for the user
                break;
            case Booster.BoosterType.NookedUp:
                b.charge++;
                break;
            default:
                Debug.Log("Booster not found.");
                break;
        }
        // An already active booster stays listed once.
        if (!activeBoosters.Contains(b))
        {
            activeBoosters.Add(b);
        }
        OnBoosterChange(activeBoosters);
    }

    /// <summary>
    /// This is the path pool picks use. Life, Timestop and Luck add to the existing charge (a
    /// charge of 2 plus 3 granted gives 5), while LessOptions, NookedUp and Points replace it.
    /// Every case records the amount in chargeLastAdded.
    /// </summary>
    public void ActivateBooster(Booster b, int charge)
    {
        b.active = true;
        b.announced = false;

        switch (b.type)
        {
            case Booster.BoosterType.Life:
                b.charge += charge;
                b.chargeLastAdded = charge;
                break;
            case Booster.BoosterType.Timestop:
                b.charge += charge;
                b.chargeLastAdded = charge;
                break;
            case Booster.BoosterType.Luck:
                b.charge += charge;
                b.chargeLastAdded = charge;
                break;
            case Booster.BoosterType.LessOptions:
                b.maxCharge = 7; // 7 is the maximum possible number of options in a puzzle
                b.charge = charge;
                b.chargeLastAdded = charge;
                break;
            case Booster.BoosterType.NookedUp:
                b.charge = charge;
                b.chargeLastAdded = charge;
                break;
            case Booster.BoosterType.Points:
                b.charge = charge;
                b.chargeLastAdded = charge;
                break;
            default:
                Debug.Log("Booster not found.");
                break;
        }
        if (!activeBoosters.Contains(b)) 
        {
            activeBoosters.Add(b);
        }

        OnBoosterChange(activeBoosters);
    }

    /// <summary>
    /// This refreshes the UI directly instead of raising OnBoosterChange. For example, a charge of
    /// 1 minus 1 gives 0, so the booster is deactivated and removed before the UI update, which
    /// then no longer includes it.
    /// </summary>
    public void ChargeDown(Booster b, int amount)
    {
        b.charge -= amount;

        if (b.charge <= 0)
        {
            DeactivateBooster(b);
        }
        UIManager.Instance.UpdateBoosterUI(activeBoosters);
    }

    /// <summary>
    /// The type and the charge both come from the same pool. For example, a pool with Luck 2 and
    /// every other field 0 always activates Luck and adds 2 to its charge.
    /// </summary>
    public void ActivateRandomBoosterOfPool(AchievementPools.AchievementPoolType poolType)
    {
        Booster.BoosterType type = achievementPools.pools[poolType].GetRandomBoosterType();
        Booster booster = GetBooster(type);
        ActivateBooster(booster, achievementPools.pools[poolType].GetBoosterCharge(type));
    }

    

    /// <summary>
    /// The charge is not reset here. A booster that ChargeDown drove below zero keeps that value,
    /// and additive activations build on it: -2 followed by a Luck activation of 3 gives 1.
    /// </summary>
    public void DeactivateBooster(Booster b)
    {
        b.active = false;
        activeBoosters.Remove(b);
    }
}
