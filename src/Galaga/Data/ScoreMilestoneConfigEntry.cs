namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// One milestone: the score that shows it and the localization key of its second line.
    /// </summary>
    [System.Serializable]
    public class ScoreMilestoneConfigEntry
    {
        public int shownAtScore;
        public string localizedKey;
    }
}
