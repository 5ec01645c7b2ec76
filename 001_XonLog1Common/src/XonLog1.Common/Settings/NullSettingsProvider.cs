/*
 * Fallback provider that stores nothing: loads return default(T), which is null for reference
 * types, and saves complete at once, each logging a warning.
 */
using System.Threading.Tasks;

namespace Lanvalor.SS2_Win.Common.Settings
{
    class NullSettingsProvider : ISettingsProvider, ILogEnabled
    {
        public T CreateNew<T>()
            => default(T);

        public Task<T> LoadAsync<T>()
        {
            this.LogWarning("Do nothing.");
            return Task.FromResult<T>(CreateNew<T>());
        }

        public Task SaveAsync<T>(T settings)
        {
            this.LogWarning("Do nothing.");
            return Task.CompletedTask;
        }
    }
}
