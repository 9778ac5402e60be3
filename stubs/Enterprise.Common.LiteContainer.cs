// Stand-in for the product's lite container library (namespace Enterprise.Common.LiteContainer): a small replacement written for this layer, not the product's code.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;

namespace Enterprise.Common.LiteContainer
{
    public interface ILiteContainerContentManager
    {
        Func<T> RegisterSingleton<T>(Func<T> create);

        Func<T> RegisterOverridableSingleton<T>(Expression<Func<Func<T>>> member, Func<T> create);
    }

    public class LiteContainer : ILiteContainerContentManager, IDisposable
    {
        private readonly List<IDisposable> _created = new List<IDisposable>();

        public LiteContainer()
        {
        }

        public Func<T> RegisterSingleton<T>(Func<T> create)
        {
            var instance = new Lazy<T>(() =>
            {
                T value = create();
                if (value is IDisposable disposable)
                {
                    lock (_created)
                    {
                        _created.Add(disposable);
                    }
                }
                return value;
            }, LazyThreadSafetyMode.ExecutionAndPublication);
            return () => instance.Value;
        }

        /// <summary>
        /// The member expression is ignored, so this stub registers a plain singleton that nothing
        /// can override.
        /// </summary>
        public Func<T> RegisterOverridableSingleton<T>(Expression<Func<Func<T>>> member, Func<T> create)
        {
            return RegisterSingleton(create);
        }

        public void Dispose()
        {
            IDisposable[] created;
            lock (_created)
            {
                created = _created.ToArray();
                _created.Clear();
            }
            for (int i = created.Length - 1; i >= 0; i--)
            {
                created[i].Dispose();
            }
        }
    }

    public class NamedLiteContainerContentManager : ILiteContainerContentManager
    {
        private readonly ILiteContainerContentManager _container;

        /// <summary>
        /// The name is dropped in this stub; registrations go straight to the wrapped container.
        /// </summary>
        public NamedLiteContainerContentManager(ILiteContainerContentManager container, string name)
        {
            _container = container;
        }

        public Func<T> RegisterSingleton<T>(Func<T> create)
        {
            return _container.RegisterSingleton(create);
        }

        public Func<T> RegisterOverridableSingleton<T>(Expression<Func<Func<T>>> member, Func<T> create)
        {
            return _container.RegisterOverridableSingleton(member, create);
        }
    }

    public abstract class LiteContainerBase
    {
        protected LiteContainerBase(ILiteContainerContentManager container)
        {
            Container = container;
        }

        public ILiteContainerContentManager Container { get; }

        protected Func<T> RegisterSingleton<T>(Func<T> create)
        {
            return Container.RegisterSingleton(create);
        }

        protected Func<T> RegisterOverridableSingleton<T>(Expression<Func<Func<T>>> member, Func<T> create)
        {
            return Container.RegisterOverridableSingleton(member, create);
        }
    }
}
