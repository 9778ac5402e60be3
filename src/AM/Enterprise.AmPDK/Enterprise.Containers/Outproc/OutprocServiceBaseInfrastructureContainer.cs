/*
 * Registers the shared infrastructure services of an out-of-process service as container
 * singletons and exposes each as a factory delegate. Some factories call delegates assigned
 * earlier, for example the subset serializer provider uses SubsetTypeManager and
 * XmlSerializerProvider, so the assignment order matters.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Helpers;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Localizing;
using Enterprise.Common.Utilities;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration;
using Enterprise.Configuration.Persistence;
using Enterprise.Configuration.Storage;
using Enterprise.Configuration.Validation;

namespace Enterprise.Containers
{
	public sealed class OutprocServiceBaseInfrastructureContainer : LiteContainerBase
	{ 
		public Func<ICurrentTimeProvider> CurrentTimeProvider { get; set; }
		public Func<IResourceProvider> ResourceProvider { get; }
		public Func<ISubsetValidator> Validator { get; }
		public Func<ISubsetTypeManager> SubsetTypeManager { get; }
		public Func<IXmlSubsetSerializerProvider> XmlSubsetSerializerProvider { get; }
		public Func<IPathResolver> InstallationPathResolver { get; }
		public Func<IXmlSerializerProvider> XmlSerializerProvider { get; }

		public OutprocServiceBaseInfrastructureContainer( ILiteContainerContentManager container, Func<IResourceProvider> getResourceProvider ) : base(container)			
		{
			ResourceProvider = RegisterSingleton(getResourceProvider);

			var subsetTypeManagerImplementation = RegisterSingleton( ( ) => new SubsetTypeManager( ) );
			// One SubsetTypeManager singleton serves as both validator and type manager, so both
			// delegates return the same object.
			Validator = ( ) => subsetTypeManagerImplementation( );
			SubsetTypeManager = ( ) => subsetTypeManagerImplementation( );

			// Serializers come from the "StoredSerializers" provider, wrapped by the provider that
			// adds nullable type support.
			XmlSerializerProvider = RegisterSingleton<IXmlSerializerProvider>( ( ) => new NullableTypesSupportingXmlSerializersProvider( new StoredXmlSerializersProvider( "StoredSerializers" ) ) );
			XmlSubsetSerializerProvider = RegisterSingleton<IXmlSubsetSerializerProvider>( ( ) => new XmlSubsetSerializerProvider( SubsetTypeManager( ), XmlSerializerProvider( ) ) );
			// Installation paths resolve against the directory of the executing assembly.
			InstallationPathResolver = RegisterSingleton<IPathResolver>( ( ) => new PathResolver( PathHelper.GetExecutingAssemblyDirectoryFullPath( ) ) );						
			
			var manualDrivenCurrentTimeProvider = RegisterSingleton( ( ) => new ManualDrivenCurrentTimeProvider( false ) );
			// This is only the default; the property has a setter, so callers can swap in another
			// time provider.
			CurrentTimeProvider = ( ) => manualDrivenCurrentTimeProvider( );
		}
	}
}
