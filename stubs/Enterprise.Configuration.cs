// Stand-in for the product's configuration library (namespace Enterprise.Configuration): a small replacement written for this layer, not the product's code.
using System;
using System.Linq.Expressions;

namespace Enterprise.Configuration
{
    public interface IConfigurationLoader
    {
        object Load(Type subsetType);
    }

    public interface IConfigurationManager : IConfigurationLoader
    {
    }

    public interface IInitializedPersistenceManagerConfigurator
    {
        IInitializedPersistenceManagerConfigurator AddPersistedProperty<T>(Expression<Func<T>> property);

        IInitializedPersistenceManagerConfigurator AddPersistedProperty<T>(Expression<Func<T>> property, bool subscribeToUpdates);
    }

    public static class ConfigurationLoaderExtensions
    {
        public static T Load<T>(this IConfigurationLoader loader)
        {
            return (T)loader.Load(typeof(T));
        }
    }
}
