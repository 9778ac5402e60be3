/*
 * Registers a FileSystemObjectStore as a singleton on the given container; the folder function
 * runs inside the registered factory, so the constructor itself does not call it.
 */
using System;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.ObjectStore;

namespace Enterprise.Containers
{
    public sealed class ObjectStoreContainer : LiteContainerBase
    {
        public ObjectStoreContainer(ILiteContainerContentManager container, Func<string> getObjectStoreFolder, Func<IComponentLogger> logger) : base(container)
        {
            ObjectStore = RegisterSingleton<IObjectStore>(() => new FileSystemObjectStore(getObjectStoreFolder()));
        }

        public Func<IObjectStore> ObjectStore { get; }
    }
}
