/*
 * Starts the configuration web back end: a daily rolling Serilog file log, JWT bearer
 * authentication, the controllers and the singletons they use, and then the middleware pipeline.
 * The log directory and prefix are worked out first and passed both to the file sink and to the
 * logs provider, so the logs it serves are the ones written here. The logs provider is created
 * here, and the other singletons when they are first resolved, so bad settings for those fail only
 * then.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Evvovik.Configuration.Web.Models;
using Evvovik.Configuration.Web.Services;
using Evvovik.Discovery.Configuration;
using Evvovik.HardwareInfo;
using Evvovik.Logging;
using Evvovik.Registration;
using Evvovik.Security;
using Evvovik.Web;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Serilog;

namespace Evvovik.Configuration.Web
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;
            var services = builder.Services;

            // Path.Combine keeps an absolute setting as it is and puts a relative one under the
            // content root; GetFullPath then resolves any '..'.
            var loggingDirectory = Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, configuration["LogFiles:Directory"]));
            var filenamePrefix = configuration["LogFiles:Prefix"];
            // Serilog adds the day's date to the file name before .txt. The LogFormatInfo
            // separators around each record let messages and exceptions that span several lines be
            // split back into records.
            builder.Logging.AddSerilog(new LoggerConfiguration()
                .WriteTo.File(
                    Path.Combine(loggingDirectory, filenamePrefix + ".txt"),
                    outputTemplate: LogFormatInfo.RecordSeparator + "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}" + LogFormatInfo.UnitSeparator + "[{Level}]" +
                                    LogFormatInfo.UnitSeparator + "{Message:lj}" + LogFormatInfo.UnitSeparator + "{Exception}" + LogFormatInfo.RecordSeparator + "{NewLine}",
                    rollingInterval: RollingInterval.Day,
                    shared: true)
                .CreateLogger(), dispose: true);

            services.AddControllers();
            services.AddProblemDetails();
            // The issuer and the signing key are checked against the settings; the audience is
            // not.
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidIssuer = configuration["Sts:Issuer"],
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Sts:SigningKey"])),
                    ValidateAudience = false
                });

            services.AddSingleton(sp => sp.GetRequiredService<ILoggerFactory>().CreateLogger("Evvovik.Configuration.Web"));
            // This is a singleton, so a ChangeEndpoint call lasts for the life of the process. An
            // address that IPAddress.Parse rejects throws on first resolution.
            services.AddSingleton<IDiscoveryConfiguration>(_ => new DiscoveryEndpointConfiguration(
                new IPEndPoint(IPAddress.Parse(configuration["Discovery:Ip"]), configuration.GetValue<int>("Discovery:Port"))));
            // Read once: the unicast addresses of every interface, loopback included.
            services.AddSingleton(_ => new DiscoveryRuntimeInfo
            {
                LocalAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .ToList()
            });
            services.AddSingleton<AuthenticationServiceDiscovery>();
            services.AddSingleton<IAuthenticationServerDiscovery, SrsAuthenticationServerDiscovery>();
            services.AddSingleton<IHardwareFingerprint, HardwareFingerprint>();
            // A missing UiPlugins section becomes an empty list.
            services.AddSingleton<IMicroServiceInformationProvider>(_ => new MicroServiceInformationProvider(
                configuration.GetSection("UiPlugins").Get<List<MicroServiceInformation>>() ?? new List<MicroServiceInformation>()));
            services.AddSingleton<ILogsProvider>(new DefaultSerilogFileLogsProvider(loggingDirectory, filenamePrefix));
            services.AddSingleton<IConfigurationWebResourceFileProvider>(sp =>
            {
                var developmentDirectory = configuration["ConfigurationWeb:DevelopmentDirectory"];
                // An unset or empty development directory gives the embedded files.
                return string.IsNullOrEmpty(developmentDirectory) ?
                    new ConfigurationWebResourceFileProvider() :
                    new ConfigurationWebDevelopmentResourceFileProvider(sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger>(), developmentDirectory);
            });
            // Resolves to the same instance as the interface registered above.
            services.AddSingleton<IResourceFileProvider>(sp => sp.GetRequiredService<IConfigurationWebResourceFileProvider>());
            services.AddSingleton<MimeTypeLookup>();
            services.AddSingleton(_ => new ServiceRegistrationClientMediator(configuration["Registration:DisplayName"]));

            var app = builder.Build();
            // Placed first in the pipeline, so exceptions from later steps become a 500 problem
            // details response.
            app.UseExceptionHandler();
            // Must come before authorization, so the user from the token is known when access is
            // checked.
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.Run();
        }
    }
}
