namespace UI.WindowControls.CNC.ProductionPost
{
    /// <summary>
    /// The editor control that the production post tab shows for the selected post (CncPPBuilder or
    /// CncPpTsBuilder).
    /// </summary>
    public interface ICncPpBuilder
    {
        /// <summary>The post being edited; null when none is set.</summary>
        InfoGeneralProductionPost GetCurrent();

        /// <summary>Shows the post when this editor handles its kind; false when a new editor is needed.</summary>
        bool TrySet(InfoGeneralProductionPost post);
    }
}
