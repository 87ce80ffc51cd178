/*
 * Contract that exposes one Data object, saved and loaded per user account id, plus HouseKeeping
 * bounded by two dates.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Storage;
    using global::System;

    public interface IDataCache
    {
        Data Data { get; }

        void Save(Guid userAccountId);

        void Load(Guid userAccountId);

        void HouseKeeping(DateTime cleanBeforeDate, DateTime cleanAfterDate);
    }
}
