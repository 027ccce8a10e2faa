using UnityEngine;

public class CommonDialogUtils
{
}
