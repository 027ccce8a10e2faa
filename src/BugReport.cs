using UnityEngine;

/// <summary>
/// The marker shown in the world where a bug was reported (BUGS console command); text shows the
/// bug's description.
/// </summary>
public class BugReport : MonoBehaviour
{
    public TextMesh text;
}
