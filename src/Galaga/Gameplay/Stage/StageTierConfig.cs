/*
 * Serializable holder for a list of stage configs, empty by default.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Pelsara.Galaga.Gameplay.Stage
{
    [Serializable]
    public class StageTierConfig
    {
        public List<Data.StageConfig> Stages = new List<Data.StageConfig>();
    }
}
