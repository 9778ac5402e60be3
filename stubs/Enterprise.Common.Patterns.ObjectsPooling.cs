// Stand-in for the product's objects pooling library (namespace Enterprise.Common.Patterns.ObjectsPooling): a small replacement written for this layer, not the product's code.
using System;

namespace Enterprise.Common.Patterns.ObjectsPooling
{
    public interface IObjectsPool<T>
    {
    }

    public class ObjectsPoolProjectionAdapter<TSource, TTarget> : IObjectsPool<TTarget>
    {
        public ObjectsPoolProjectionAdapter(IObjectsPool<TSource> source, Func<TSource, TTarget> projection)
        {
            Source = source;
        }

        public IObjectsPool<TSource> Source { get; }
    }
}

namespace Enterprise.Common.Patterns
{
}
