namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Config of a stage played without a grid: clear stages, and boss rows of the table.
    /// </summary>
    public class NonGridStageConfig : StageConfig
    {
    }
}
