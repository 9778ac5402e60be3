/*
 * Wires up the antispam database compiler as a chain of container singletons: the install path
 * resolver feeds the infrastructure config holder, which feeds the antispam infrastructure, which
 * feeds the loader and then the compiler. Each factory lambda calls the accessors of the
 * singletons it depends on, so asking for KasCompiler pulls the whole chain in dependency order.
 * The integer logLevel is shared by the infrastructure logger, the loader and the compiler.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.EkaTracer;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Utilities;
using Enterprise.Scanning.Antispam;
using Exchange.Scanning.Antispam.Interfaces;
using Exchange.Scanning.Antispam.Interop;
using Enterprise.AI.Interfaces;
using Enterprise.Eka.Interfaces;
using EventSeverity = Enterprise.Common.Logging.EventSeverity;

namespace Enterprise.Containers.Antispam
{
    public class KasCompilerContainer : LiteContainerBase
    {
        public KasCompilerContainer(ILiteContainerContentManager container,
            string installationDirectory,
            string antispamServiceDirectory,
            string antispamBasesDirectory,
            string antispamTempDirectory,
            string antispamCompiledDatabaseFile,
            int logLevel)
            : base(container)
        {
            var installationPathResolver =
                RegisterSingleton(() => new PathResolver(installationDirectory));

            var infrastructureConfigHolder =
                RegisterSingleton(() => KasInfrastructureConfigHolderFactory.Create(installationPathResolver()));

            // The raw logLevel is cast to LogLevel here; it only sets the logger's minimum
            // severity, mapped through ToEventSeverity.
            var antispamInfrastructure = RegisterSingleton(() => 
                CreateAntispamInfrastructure(infrastructureConfigHolder().InfrastructureConfig, (LogLevel) logLevel));

            KasLoader = RegisterSingleton(() =>
            {
                // The native loader library is resolved under the x64 subfolder of the
                // installation directory; the other directories are passed through unchanged.
                var antispamLoader = new KasLoader(
                    antispamInfrastructure(),
                    installationPathResolver().Resolve("x64\\libkas-loader.dll"),
                    antispamBasesDirectory,
                    antispamCompiledDatabaseFile,
                    antispamTempDirectory);

                // The loader gets the raw integer level, while the compiler below gets it cast to
                // LogLevel.
                antispamLoader.SetLogLevel(logLevel);

                return antispamLoader;
            });

            KasCompiler = RegisterSingleton(() =>
            {
                // KasLoader() is the same singleton exposed by the property, so the compiler and
                // any outside caller share one loader.
                var kasCompiler = new KasCompiler(
                    antispamInfrastructure(),
                    KasLoader(),
                    antispamServiceDirectory);
                kasCompiler.SetLogLevel((LogLevel) logLevel);

                return kasCompiler;
            });
        }

        public Func<KasLoader> KasLoader { get; }
        public Func<KasCompiler> KasCompiler { get; }

        private static IEkaEnvironment CreateAntispamEnvironment()
        {
            //we do not really need client id, use empty id
            return new EkaEnvironment(Guid.Empty);
        }

        private static AntispamInfrastructure CreateAntispamInfrastructure(InfrastructureConfig infrastructureConfig,
            LogLevel logLevel)
        {
            // KSN state changes go to a null handler and the statistics permission stub is built
            // with false.
            var result = new AntispamInfrastructure(new EkaTracerAdapter(
                new KasCompilerComponentLogger(ToEventSeverity(logLevel))), infrastructureConfig, CreateAntispamEnvironment(),
                new NullKsnStateChangeHandler(), new KsnStatisticsPermissionCheckerStub(false), false, false);
            // Trace verbosity is fixed at Debug whatever logLevel was passed in, so filtering is
            // left to the logger's severity.
            result.SetVerbosityLevel(EkaTraceLevel.Debug, true);

            return result;
        }

        /// <summary>
        /// Several levels collapse into one severity, for example Trace, Debug and Info all become
        /// Informational; any unlisted value falls to Critical.
        /// </summary>
        private static EventSeverity ToEventSeverity(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                case LogLevel.Info:
                    return EventSeverity.Informational;

                case LogLevel.Warning:
                    return EventSeverity.Warning;

                case LogLevel.Error:
                case LogLevel.Critical:
                    return EventSeverity.Error;

                case LogLevel.Fatal:
                case LogLevel.Abnormal:
                default:
                    return EventSeverity.Critical;
            }
        }
    }

    public static class KasInfrastructureConfigHolderFactory
    {
        public static InfrastructureConfigHolder Create(IPathResolver installationPathResolver)
        {
            return Create(installationPathResolver, false);
        }

        public static InfrastructureConfigHolder CreateModifiable(IPathResolver installationPathResolver)
        {
            return Create(installationPathResolver, true);
        }

        /// <summary>
        /// The two public entry points differ only in saveChanges, which is false for Create and
        /// true for CreateModifiable. The module folder is the resolver's initial path plus "\x64",
        /// and both kvdb files are resolved against the installation directory.
        /// </summary>
        private static InfrastructureConfigHolder Create(IPathResolver installationPathResolver, bool saveChanges)
        {
            return new InfrastructureConfigHolder(
                installationPathResolver.GetInitialPath() + "\\x64",
                installationPathResolver.Resolve(@"antispam_services_config.kvdb"),
                installationPathResolver.Resolve(@"antispam_storage.kvdb"),
                new [] { "app_core.esm", "instrumental.esm", "ksn.esm", "crypto_pdk.esm"}, 
                saveChanges);
        }
    }
}
