using UnityEngine;

public class MatchMaker : MonoBehaviour
{
}
