using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SkillTree
{
    [Serializable]
    public class SC_Data { }
}
