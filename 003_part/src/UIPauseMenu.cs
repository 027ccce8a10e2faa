using UnityEngine;

public class UIPauseMenu : GameMenu
{
}
