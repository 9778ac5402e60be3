/*
 * Gives containers of an out-of-process service a shared base that keeps the common service
 * container and an eager-object initializer supplied at construction, for derived classes to use.
 * Its helper registers a singleton whose state is persisted. The helper takes the infrastructure
 * and configuration services from the common container and forwards them, with the caller's
 * factory and persistence setup, to the registration call on the base container's content manager.
 * It returns the delegate that the call hands back.
 */
using System;
using System.Linq.Expressions;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Configuration;

namespace Enterprise.Containers
{
    public abstract class OutprocServiceLiteContainerBase<TCommonOutprocServiceContainer>: LiteContainerBase where TCommonOutprocServiceContainer:CommonOutprocServiceContainer
    {
        protected OutprocServiceLiteContainerBase( ILiteContainerContentManager container,
                                                   IEagerObjectsInitializer eagerObjectsInitializer,
                                                   TCommonOutprocServiceContainer commonOutprocContainer)
          : base( container )
        {
            EagerObjectsInitializer = eagerObjectsInitializer;
            CommonOutprocContainer = commonOutprocContainer;
        }

        protected IEagerObjectsInitializer EagerObjectsInitializer { get; }

        public TCommonOutprocServiceContainer CommonOutprocContainer { get; }

        protected Func<TInterface> RegisterSingletonWithPersistenceManager<TInterface, TClass>( Expression<Func<Func<TInterface>>> member,
                                                                                                Func<TClass> createObject,
                                                                                                Action<IInitializedPersistenceManagerConfigurator, TClass> configurePersistenceManager )
          where TClass: TInterface
        {
            // The notifier is passed as a lambda, so SubsetUpdatingNotifier() runs only when the
            // registration invokes it, not here. The caller's parameterless createObject is
            // adapted to the one-argument factory that the registration expects, and the argument
            // is ignored.
            return Container.RegisterSingletonWithPersistenceManager( CommonOutprocContainer.Infrastructure.SubsetTypeManager,
                                                                      CommonOutprocContainer.Infrastructure.Validator,
                                                                      CommonOutprocContainer.Configuration.ConfigurationManager,
                                                                      () => CommonOutprocContainer.Configuration.SubsetUpdatingNotifier(),
                                                                      member,
                                                                      _ => createObject(),
                                                                      configurePersistenceManager );
        }
    }
}
