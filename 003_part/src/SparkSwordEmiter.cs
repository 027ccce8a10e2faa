using UnityEngine;

public class SparkSwordEmiter : MonoBehaviour
{
}
