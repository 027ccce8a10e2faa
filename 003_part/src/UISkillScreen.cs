using UnityEngine;

public class UISkillScreen : GameMenu
{
}
