/*
 * Registers singletons whose objects are created with a configuration manager and then have chosen
 * properties filled from that manager. Both registration methods put all work inside the factory
 * they register, so nothing is created at registration time. When the factory runs, it gets the
 * configuration manager and creates the object. It then hands a configurator to the caller's
 * callback, which names the properties to load. The configurator sets each named property at once
 * from IConfigurationManager.Load, using the property's type argument.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Enterprise.Common.LiteContainer;
using Enterprise.Configuration;
using Enterprise.Configuration.Storage;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.Configuration.Validation;

namespace Enterprise.Containers
{
    public static class ContainerUtilities
    {
        /// <summary>
        /// The configuration manager factory is invoked inside the registered factory, not during
        /// this call, so it only has to be resolvable by the time the singleton is first requested.
        /// </summary>
        public static Func<TInterface> RegisterSingletonWithPersistenceManager<TInterface, TClass>(this ILiteContainerContentManager container,
                                                                                                   Func<ISubsetTypeManager> subsetTypeManager,
                                                                                                   Func<ISubsetValidator> validator,
                                                                                                   Func<IConfigurationManager> configurationManager,
                                                                                                   Func<SubsetUpdatingNotifier> subsetUpdatingNotifier,
                                                                                                   Func<IConfigurationManager, TClass> createObject,
                                                                                                   Action<IInitializedPersistenceManagerConfigurator, TClass> configurePersistenceManager)
            where TClass : TInterface
        {
            return container.RegisterSingleton<TInterface>(() => CreateWithPersistenceManager(configurationManager(), createObject, configurePersistenceManager));
        }

        /// <summary>
        /// Builds the object the same way as the overload above, but registers through
        /// RegisterOverridableSingleton with the given member expression.
        /// </summary>
        public static Func<TInterface> RegisterSingletonWithPersistenceManager<TInterface, TClass>(this ILiteContainerContentManager container,
                                                                                                   Func<ISubsetTypeManager> subsetTypeManager,
                                                                                                   Func<ISubsetValidator> validator,
                                                                                                   Func<IConfigurationManager> configurationManager,
                                                                                                   Func<SubsetUpdatingNotifier> subsetUpdatingNotifier,
                                                                                                   Expression<Func<Func<TInterface>>> member,
                                                                                                   Func<IConfigurationManager, TClass> createObject,
                                                                                                   Action<IInitializedPersistenceManagerConfigurator, TClass> configurePersistenceManager)
            where TClass : TInterface
        {
            return container.RegisterOverridableSingleton<TInterface>(member, () => CreateWithPersistenceManager(configurationManager(), createObject, configurePersistenceManager));
        }

        private static TClass CreateWithPersistenceManager<TClass>(IConfigurationManager configurationManager,
                                                                   Func<IConfigurationManager, TClass> createObject,
                                                                   Action<IInitializedPersistenceManagerConfigurator, TClass> configurePersistenceManager)
        {
            // The object must exist before the callback runs, because the callback names
            // properties on that instance.
            TClass obj = createObject(configurationManager);
            configurePersistenceManager(new PersistenceManagerConfigurator(configurationManager), obj);
            return obj;
        }

        private sealed class PersistenceManagerConfigurator : IInitializedPersistenceManagerConfigurator
        {
            private readonly IConfigurationManager _configurationManager;

            public PersistenceManagerConfigurator(IConfigurationManager configurationManager)
            {
                _configurationManager = configurationManager;
            }

            public IInitializedPersistenceManagerConfigurator AddPersistedProperty<T>(Expression<Func<T>> property)
            {
                // A value-typed property read as Func<object>, such as () => obj.Count, arrives
                // wrapped in a Convert node; unwrapping the node reaches the member access
                // underneath.
                Expression body = property.Body is UnaryExpression conversion ? conversion.Operand : property.Body;
                // These casts throw InvalidCastException when the body is not a member access, or
                // when the member is a field rather than a property.
                var memberExpression = (MemberExpression)body;
                var propertyInfo = (PropertyInfo)memberExpression.Member;
                // A static property has no target expression, so null is used. Otherwise the
                // target expression is compiled and run to get the instance, for example the
                // captured obj in () => obj.Settings.
                object target = memberExpression.Expression == null
                    ? null
                    : Expression.Lambda<Func<object>>(Expression.Convert(memberExpression.Expression, typeof(object))).Compile()();
                // Loads by T, the lambda's result type; the loaded object must be assignable to
                // the property, or SetValue throws.
                propertyInfo.SetValue(target, _configurationManager.Load(typeof(T)));
                // Returns itself so that several AddPersistedProperty calls can be chained.
                return this;
            }

            public IInitializedPersistenceManagerConfigurator AddPersistedProperty<T>(Expression<Func<T>> property, bool subscribeToUpdates)
            {
                return AddPersistedProperty(property);
            }
        }
    }
}
