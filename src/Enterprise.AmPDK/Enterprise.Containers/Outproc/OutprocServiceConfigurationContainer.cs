/*
 * Builds the configuration layer of an out-of-process service on top of the base infrastructure
 * container. It holds a shared update notifier and a remote configuration manager that talks to an
 * ISettingsService taken from the service provider. RegisterSingletonWithPersistenceManager lets
 * callers add further singletons wired to the same subset type manager, validator, configuration
 * manager and notifier.
 */
using System;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Services;
using Enterprise.Common.Services.Wcf;
using Enterprise.Configuration;
using Enterprise.Configuration.Storage;
using Enterprise.Configuration.Transport;
using Enterprise.Configuration.UpdateNotifications;

namespace Enterprise.Containers
{
	public sealed class OutprocServiceConfigurationContainer : LiteContainerBase
	{
		private readonly Func<IDisposableServiceProvider> _serviceProvider;
		private readonly OutprocServiceBaseInfrastructureContainer _baseInfrastructure;

		public OutprocServiceConfigurationContainer(ILiteContainerContentManager container, Func<IDisposableServiceProvider> serviceProvider, OutprocServiceBaseInfrastructureContainer baseInfrastructure ) : base( container )
		{
			_serviceProvider = serviceProvider;
			_baseInfrastructure = baseInfrastructure;
			
			// Must be assigned before the configuration manager's factory runs, because
			// CreateRemoteConfigManager calls SubsetUpdatingNotifier.
			SubsetUpdatingNotifier = RegisterSingleton( ( ) => new SubsetUpdatingNotifier( ) );
			ConfigurationManager = RegisterSingleton<IConfigurationManager>( CreateRemoteConfigManager<ISettingsService> );
		}

		public Func<SubsetUpdatingNotifier> SubsetUpdatingNotifier { get; }
		public Func<IConfigurationManager> ConfigurationManager { get; }

		public Func<TInterface> RegisterSingletonWithPersistenceManager<TInterface>(Func<TInterface> createObject, Action<IInitializedPersistenceManagerConfigurator, TInterface> configurePersistenceManager)
		{
			// TInterface fills both type arguments, and the argument handed to the object factory
			// is ignored.
			return ContainerUtilities.RegisterSingletonWithPersistenceManager<TInterface, TInterface>( Container, _baseInfrastructure.SubsetTypeManager, _baseInfrastructure.Validator, ConfigurationManager, ( ) => SubsetUpdatingNotifier( ), _ => createObject( ), configurePersistenceManager );
		}

		public RemoteConfigManager CreateRemoteConfigManager<TSettingsService>() where TSettingsService : ISettingsService
		{
			// Each direct call builds a new manager; only the singleton registration makes
			// ConfigurationManager share one instance.
			return new RemoteConfigManager( _serviceProvider( ).GetService<TSettingsService>( ), _baseInfrastructure.XmlSubsetSerializerProvider(), SubsetUpdatingNotifier(), _baseInfrastructure.SubsetTypeManager() );
		}
	}
}
