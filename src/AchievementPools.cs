/*
 * Loads one booster pool per pool type from JSON text assets in Resources when Start runs, and
 * exposes the pools by type. Each pool stores a charge amount for each booster type. A type is
 * available in a pool only when its amount is above zero, and random picks are drawn uniformly
 * from the available types. The pools dictionary is null until Start has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class AchievementPools : MonoBehaviour
{
    public enum AchievementPoolType { Low, Medium, High, CaptainNook };
    public Dictionary<AchievementPoolType, AchievementPool> pools;

    void Start()
    {
        pools = new Dictionary<AchievementPoolType, AchievementPool>();
        // The enum names serve as resource file names under AchievementPoolData, and the loop
        // index is cast back to the enum, so enum values must run 0..3 in declaration order. For
        // example, index 3 loads "CaptainNook" and stores it under CaptainNook. If an asset is
        // missing, loadedTextAsset is null and reading .text throws.
        string[] filenames = Enum.GetNames(typeof(AchievementPoolType));
        for (int i = 0; i < filenames.Length; i++)
        {
            TextAsset loadedTextAsset = Resources.Load(Path.Combine("AchievementPoolData", filenames[i])) as TextAsset;
            pools.Add((AchievementPoolType) i, JsonUtility.FromJson<AchievementPool>(loadedTextAsset.text));
        }
    }

    public class AchievementPool
    {
        /// <summary>
        /// JsonUtility fills these public fields by matching JSON keys to field names. Each value
        /// is the charge granted for that booster type when this pool picks it, and a value of zero
        /// or below leaves the type out of random selection.
        /// </summary>
        public int Life;
        public int Luck;
        public int Timestop;
        public int LessOptions;
        public int NookedUp;
        public int Points;

        public List<Booster.BoosterType> ValidBoosterTypes() {
            List<Booster.BoosterType> validTypes = new List<Booster.BoosterType>();
            if (Life > 0) { validTypes.Add(Booster.BoosterType.Life);  }
            if (Luck > 0) { validTypes.Add(Booster.BoosterType.Luck); }
            if (Timestop > 0) { validTypes.Add(Booster.BoosterType.Timestop); }
            if (LessOptions > 0) { validTypes.Add(Booster.BoosterType.LessOptions); }
            if (NookedUp > 0) { validTypes.Add(Booster.BoosterType.NookedUp); }
            if (Points > 0) { validTypes.Add(Booster.BoosterType.Points); }

            return validTypes;
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so each valid type is equally
        /// likely. If no field is positive, the list is empty, Range(0, 0) returns 0, and the
        /// indexing throws.
        /// </summary>
        public Booster.BoosterType GetRandomBoosterType() {
            List<Booster.BoosterType> validTypes = ValidBoosterTypes();
            return validTypes[UnityEngine.Random.Range(0, validTypes.Count)];
        }

        public int GetBoosterCharge(Booster.BoosterType boosterType)
        {
            // All six enum values have a case here; any other value would leave the charge at 0.
            int chargeValue = 0;
            switch (boosterType)
            {
                case Booster.BoosterType.Life: chargeValue = Life; break;
                case Booster.BoosterType.Luck: chargeValue = Luck; break;
                case Booster.BoosterType.Timestop: chargeValue = Timestop; break;
                case Booster.BoosterType.LessOptions: chargeValue = LessOptions; break;
                case Booster.BoosterType.NookedUp: chargeValue = NookedUp; break;
                case Booster.BoosterType.Points: chargeValue = Points; break;

            }
            return chargeValue;
        }
    }
}
