// Stand-in for the product's common library (namespace Enterprise.Common): a small replacement written for this layer, not the product's code.
using System;
using System.Reflection;

namespace Enterprise.Common
{
    public interface ICurrentTimeProvider
    {
    }

    public class ManualDrivenCurrentTimeProvider : ICurrentTimeProvider
    {
        public ManualDrivenCurrentTimeProvider(bool isManualModeEnabled)
        {
        }
    }

    public class FallbackManager
    {
        public FallbackManager(TimeSpan fallbackPeriod, ICurrentTimeProvider currentTimeProvider)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class NullIsOkAttribute : Attribute
    {
        public NullIsOkAttribute()
        {
        }
    }

    public class InvalidEnumValueException : Exception
    {
        public InvalidEnumValueException(Enum value)
            : base("Invalid value '" + value + "' of enum " + value?.GetType().Name + ".")
        {
        }
    }

    public static class Guard
    {
        public static string GetNotEmpty(string value, string parameterName)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("The value must not be null or empty.", parameterName);
            }
            return value;
        }

        public static void CheckTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }

    public static class AdvancedGuard
    {
        public static void CheckValuesNotNull(object values)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }
            foreach (PropertyInfo property in values.GetType().GetProperties())
            {
                if (property.GetValue(values) == null)
                {
                    throw new ArgumentNullException(property.Name);
                }
            }
        }
    }
}
