namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts
{
    public partial class ProductionPost
    {
        public ProductionPost()
        {
        }

        /// <summary>
        /// A new post for nesting or point to point.
        /// </summary>
        public ProductionPost(bool isNesting)
        {
            Settings.PreCalcSettings.IsNesting = isNesting;
        }
    }
}
