/*
 * Key-to-item cache contract in which both type parameters must be reference types; it offers
 * lookup, insert-or-replace and clearing.
 */
namespace Magister.Api.Helper
{
    public interface IMemoryCache<TKey, TItem> where TKey : class where TItem : class
    {
        void Clear();
        TItem Get(TKey key);
        void Upsert(TKey key, TItem value);
    }
}
