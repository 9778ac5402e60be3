// Stand-in for the product's EKA tracer adapters library (namespace Enterprise.Common.EkaTracer): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Eka.Interfaces;

namespace Enterprise.Common.EkaTracer
{
    public static class CommonTraceMessageAdjustmentRecords
    {
        public static TraceMessageAdjustmentRecord GetKsnServerUnableMessage(IResourceProvider resourceProvider)
        {
            return new TraceMessageAdjustmentRecord(resourceProvider.GetString_KsnServerIsUnavailable(), EkaTraceLevel.Error, EkaTraceLevel.Warning);
        }
    }

    public static class EkaTraceLevelMappings
    {
        public static readonly Func<EkaTraceLevel, EventSeverity> ToErrorsAndVerbose = level =>
        {
            switch (level)
            {
                case EkaTraceLevel.Fatal:
                    return EventSeverity.Critical;
                case EkaTraceLevel.Error:
                    return EventSeverity.Error;
                default:
                    return EventSeverity.Debug;
            }
        };

        public static readonly Func<EkaTraceLevel, EventSeverity> TrimErrorsToInformation = level =>
        {
            switch (level)
            {
                case EkaTraceLevel.Fatal:
                case EkaTraceLevel.Error:
                case EkaTraceLevel.Warning:
                case EkaTraceLevel.Important:
                case EkaTraceLevel.Information:
                    return EventSeverity.Info;
                default:
                    return EventSeverity.Debug;
            }
        };
    }

    public class EkaTracerAdapter : IEkaTracer
    {
        /// <summary>
        /// Both adapter constructors ignore their arguments, so in this stub no trace reaches the
        /// logger and no level mapping is applied.
        /// </summary>
        public EkaTracerAdapter(IComponentLogger logger)
        {
        }

        public EkaTracerAdapter(IComponentLogger logger, Func<EkaTraceLevel, EventSeverity> levelMapping)
        {
        }
    }

    public class TraceMessageAdjustmentRecord
    {
        public TraceMessageAdjustmentRecord(string message, EkaTraceLevel level)
        {
        }

        public TraceMessageAdjustmentRecord(string message, EkaTraceLevel level, EkaTraceLevel newLevel)
        {
        }
    }

    public class TraceMessageSuppresser : TraceMessageAdjustmentRecord
    {
        public TraceMessageSuppresser(EkaTraceLevel level, string message)
            : base(message, level)
        {
        }
    }

    public class TraceMessagesAdjustmentEkaTracerAdapter : IEkaTracer
    {
        /// <summary>
        /// The inner tracer and the adjustment records are dropped; this stub neither forwards nor
        /// rewrites messages.
        /// </summary>
        public TraceMessagesAdjustmentEkaTracerAdapter(IEkaTracer inner, params TraceMessageAdjustmentRecord[] records)
        {
        }
    }
}
