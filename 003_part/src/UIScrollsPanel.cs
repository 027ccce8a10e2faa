using UnityEngine;

public class UIScrollsPanel : GameMenu
{
}
