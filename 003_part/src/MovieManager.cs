using UnityEngine;

public class MovieManager : MonoBehaviour
{
}
