/*
 * Two contracts: a factory that creates entities with rules on or off, and an entity whose type id
 * can be read or changed.
 */
namespace Sydevan.Data.Business
{
    public interface IBusinessEntityFactory
    {
        BusinessEntity CreateEntity(bool rulesDisabled);
    }
    public interface IBusinessEntityUnion
    {
        void ChangeType(int typeId);
        int? GetTypeId();
    }

}
