using UnityEngine;

public class UICharacterTitle : MonoBehaviour
{
}
