// Stand-in for the product's AOP library (namespace Enterprise.Common.Aop): a small replacement written for this layer, not the product's code. It applies no interception: services stay the instances the containers made.
using System;

namespace Enterprise.Common.Aop
{
    public interface IMethodInterceptor
    {
    }

    public interface IAspectApplier
    {
        object Apply(object service, Type serviceType);
    }

    public class AspectApplier : IAspectApplier
    {
        public AspectApplier(Func<object, IMethodInterceptor>[] interceptorFactories)
        {
        }

        public object Apply(object service, Type serviceType)
        {
            return service;
        }
    }
}
