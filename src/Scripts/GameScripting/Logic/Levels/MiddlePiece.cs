/*
 * Holds object groups that vary by difficulty or helpfulness, plus an end transform.
 */
using UnityEngine;

public class MiddlePiece : MonoBehaviour
{
    public GameObject[] VariableDifficultyObjects, VariableHelpfulObjects;
    public Transform middlePieceEnd;
}
