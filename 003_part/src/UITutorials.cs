using UnityEngine;

public class UITutorials : GameMenu
{
}
