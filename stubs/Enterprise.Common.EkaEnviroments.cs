// Stand-in for the product's EKA environments library (namespace Enterprise.Common.EkaEnviroments): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Logging;
using Enterprise.Eka.Interfaces;

namespace Enterprise.Common.EkaEnviroments
{
    public class EkaEnvironment : IEkaEnvironment
    {
        public EkaEnvironment(Guid installationId)
        {
        }
    }

    public class EkaEnvironmentLoggingDecorator : IEkaEnvironment
    {
        public EkaEnvironmentLoggingDecorator(IComponentLogger logger, IEkaEnvironment inner)
        {
            Inner = inner;
        }

        public IEkaEnvironment Inner { get; }
    }
}
