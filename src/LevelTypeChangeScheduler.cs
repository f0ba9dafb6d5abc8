/*
 * Decides how many levels each level type lasts and which level type and shape type come next.
 * LevelManager calls Init on each new game, reads nextLevelType, nextShapeType and
 * levelsUntilChange, decrements the count per level, and calls ScheduleLevelChange once the count
 * reaches 0. The lookup tables are built in Start, so scheduling needs Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LevelTypeChangeScheduler : MonoBehaviour
{

    public int levelsUntilChange;
    public LevelType currentLevelType;
    public LevelType nextLevelType;

    public ShapeType currentShapeType;
    public ShapeType nextShapeType;

    /// <summary>
    /// Count ranges per type. Unity's integer Random.Range excludes max, so Match lasts 8 to 13
    /// levels, Join 3 to 5, and MatchFast, whose min equals its max, always 3.
    /// </summary>
    private Dictionary<LevelType, Range<int>> levelTypeToLevelCountRangeMap;

    private Dictionary<LevelType, ShapeType[]> levelTypeToShapeTypeMap;

    /// <summary>
    /// Shape types allowed at each difficulty, intersected with the types each level type may use.
    /// </summary>
    private Dictionary<Difficulty, ShapeType[]> difficultyToShapeTypeMap;

    void Start()
    {
        levelTypeToLevelCountRangeMap = new Dictionary<LevelType, Range<int>> {
            {LevelType.Match, new Range<int>(8,14)},
            {LevelType.Join, new Range<int>(3,6)},
            {LevelType.MatchFast, new Range<int>(3,3)}
        };
        levelTypeToShapeTypeMap = new Dictionary<LevelType, ShapeType[]> {
            { LevelType.Match, new ShapeType[] { ShapeType.Classic, ShapeType.Symmetrical, ShapeType.Worm, ShapeType.Voxel}},
            { LevelType.Join, new ShapeType[] { ShapeType.Join } },
            { LevelType.MatchFast, new ShapeType[] { ShapeType.Classic, ShapeType.Worm, ShapeType.Symmetrical } },
        };

        difficultyToShapeTypeMap = new Dictionary<Difficulty, ShapeType[]> {
            { Difficulty.Low, new ShapeType[]{ ShapeType.Classic, ShapeType.Join } },
            { Difficulty.Medium, new ShapeType[]{ ShapeType.Classic, ShapeType.Join, ShapeType.Symmetrical, ShapeType.Worm } },
            { Difficulty.High, new ShapeType[]{ ShapeType.Classic, ShapeType.Join, ShapeType.Symmetrical, ShapeType.Worm, ShapeType.Voxel} },
        };
    }

    /// <summary>
    /// With a count of 0 and Match scheduled, the first LevelSetup immediately promotes Match and
    /// schedules the next change.
    /// </summary>
    public void Init()
    {
        levelsUntilChange = 0;
        currentLevelType = LevelType.Match;
        nextLevelType = LevelType.Match;

        currentShapeType = ShapeType.Classic;
        nextShapeType = ShapeType.Classic;
    }

    /// <summary>
    /// Promotes the scheduled type and shape to current, draws the run length for that new current
    /// type, and stores the given type as the next one. Its shape is drawn from the allowed shapes
    /// for both the type and the difficulty, for example only Classic for Match or MatchFast at
    /// Low.
    /// </summary>
    public void ScheduleLevelChange(LevelType type, Difficulty maxDifficulty)
    {
        currentLevelType = nextLevelType;
        currentShapeType = nextShapeType;

        levelsUntilChange = Random.Range(levelTypeToLevelCountRangeMap[currentLevelType].min, levelTypeToLevelCountRangeMap[currentLevelType].max);

        nextLevelType = type;

        ShapeType[] possibleShapeTypes = difficultyToShapeTypeMap[maxDifficulty].Intersect(levelTypeToShapeTypeMap[type]).ToArray();

        nextShapeType = possibleShapeTypes[Random.Range(0, possibleShapeTypes.Length)];
    }

    /// <summary>
    /// Same as the other overload, but with a fixed run length instead of a random one.
    /// </summary>
    public void ScheduleLevelChange(LevelType type, Difficulty maxDifficulty, int levelCount)
    {
        currentLevelType = nextLevelType;
        currentShapeType = nextShapeType;

        levelsUntilChange = levelCount;

        nextLevelType = type;

        ShapeType[] possibleShapeTypes = difficultyToShapeTypeMap[maxDifficulty].Intersect(levelTypeToShapeTypeMap[type]).ToArray();

        nextShapeType = possibleShapeTypes[Random.Range(0, possibleShapeTypes.Length)];
    }
}
