using UnityEngine;

public class UIChapterTitle : MonoBehaviour
{
}
