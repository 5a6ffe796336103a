/*
 * Extends IOptions<T> with four update methods taking either a callback or a whole replacement T;
 * T needs a parameterless constructor.
 */
using Microsoft.Extensions.Options;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.WritableOptions
{
    public interface IWritableOptions<T> : IOptions<T> where T : class, new()
    {
        void Update(Action<T> applyChanges);
        void Update(T obj);
        void UpdateWithReload(Action<T> applyChanges);
        void UpdateWithReload(T obj);
    }
}
