using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Pauses around every stage: before its first wave and after its last one.
    /// </summary>
    [CreateAssetMenu(fileName = "StageTimeConfig", menuName = "ScriptableObject/Galaga/Config/StageTimeConfig")]
    public class StageTimeConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private float introStageWaitTime = 2f;
        [SerializeField]
        private float outroStageWaitTime = 1f;
        #endregion

        public float IntroStageWaitTime
        {
            get { return introStageWaitTime; }
        }

        public float OutroStageWaitTime
        {
            get { return outroStageWaitTime; }
        }
    }
}
