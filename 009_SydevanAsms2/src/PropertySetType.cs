/*
 * Gives readable names to the PropertySetTable.EntityTypes codes, so callers can compare
 * PropertySetTable.Type with these constants.
 */
namespace Sydevan.Asms2
{
    /// <summary>
    /// Names for the values of PropertySetTable.Type (see PropertySetTable.EntityTypes).
    /// </summary>
    public static class PropertySetType
    {
        public const int Normal = PropertySetTable.EntityTypes.PROPERTYSET;
        public const int Product = PropertySetTable.EntityTypes.PRODUCT;
        public const int Location = PropertySetTable.EntityTypes.LOCATION;
        /// <summary>
        /// Has the same value as Location, so the two cannot be told apart.
        /// </summary>
        public const int LocationInstance = PropertySetTable.EntityTypes.LOCATION;
        public const int Item = PropertySetTable.EntityTypes.ITEMLOCATION;
    }
}
