/*
 * Contract to create a view model of reference type T and to initialize one, both asynchronously.
 */
using System.Threading.Tasks;

namespace CloudBrokerAgentUI.ViewModels.ViewModelsFactories;

public interface IAsyncViewModelFactory<T> where T : class
{
    Task<T> CreateAsync();
    Task InitializeAsync(T viewModel);
}
