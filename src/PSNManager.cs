/*
 * Declares only a private GameManager field, which nothing in the class assigns.
 */
using UnityEngine;

public class PSNManager : MonoBehaviour
{
    GameManager gm;
}
