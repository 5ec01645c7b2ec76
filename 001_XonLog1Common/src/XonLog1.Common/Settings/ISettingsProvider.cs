/*
 * Contract for creating, loading and saving settings objects keyed by type.
 */
using System.Threading.Tasks;

namespace Lanvalor.SS2_Win.Common.Settings
{
    public interface ISettingsProvider
    {
        T CreateNew<T>();
        Task<T> LoadAsync<T>();
        Task SaveAsync<T>(T settings);
    }
}
