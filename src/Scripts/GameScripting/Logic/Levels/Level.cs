using Rennotra.Math;
using UnityEngine;

/// <summary>
/// Defines a level, made up of the size measured in 'tiles' and the setting, which handles generation.
/// </summary>
[CreateAssetMenu(fileName = "Level", menuName = "PoP/Level", order = 1)]
public class Level : ScriptableObject
{
    public enum ProgressionType { Random, Manual }
    public ProgressionType progressionType;
    public float length;
    /// <summary> Length of the level defined in the level itself </summary>
    internal float manualLength;

    [Header("Patterns")]
    [Reorderable]public string[] startPatterns;
    public string endPattern;

    [Header("Graphics")]
    [SerializeField]
    public FullEnvironment environment;


    [Range(1, 5)] public int minDifficulty = 1;
    [Range(1, 5)] public int maxDifficulty = 1;


    /// <summary>
    /// Reads and writes go through gameLogic. Without it the getter returns null and the setter
    /// does nothing.
    /// </summary>
    public static Level current
    {
        get
        {
            if (The.gameLogic)
                return The.gameLogic.currentLevel;
            else
                return null;
        }
        set
        {
            if (The.gameLogic)
                The.gameLogic.GotoSpecificLevel(value, true);
        }
    }

    /// <summary>
    /// Sums the endPoint x offset of every start pattern. An empty list gives 0, and every name
    /// must resolve to a pattern.
    /// </summary>
    private float GetManualPatternLength()
    {
        float returnVal = 0;
        foreach (var item in startPatterns)
        {
            returnVal += The.gameLogic.GetPatternByName(item).endPoint.localPosition.x;
        }
        return returnVal;
    }
}
