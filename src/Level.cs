/*
 * Holds the data of one level: its type, the task and solution shapes, difficulty, time, the
 * solution's id and rotation, and progress flags.
 */
using UnityEngine;

public class Level
{
    public LevelType levelType;
    public ShapeType shapeType;
    public GameObject taskShape;
    public GameObject solutionShape;
    public float difficulty;
    public float time;
    public int solutionId;
    public Vector3 solutionRotation;

    public bool luckUsed;

    // script based sequence triggers
    public bool levelStarted;
    public bool levelDone;

    /// <summary>
    /// The flags start false, and the other fields keep their defaults (null or zero) until they
    /// are set.
    /// </summary>
    public Level(LevelType Type)
    {
        levelType = Type;

        luckUsed = false;
        levelStarted = false;
        levelDone = false;
    }
}
