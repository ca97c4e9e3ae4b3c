// STAND-IN, not part of the back end: a plain replacement for two servers of the Evvovik product that can't be had here.
// - As the service registration server (SRS): keeps the authentication services (STS) that are registered with it
//   (POST api/v2/Registration/AuthenticationServices) and lists them at the same path, where AuthenticationServiceDiscovery asks.
// - As the security token service (STS), under ids/: POST ids/connect/token with the form field "username" issues a JWT
//   for that user, with the issuer and signing key of its settings (the same values as the back end's settings).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Evvovik.StandIns
{
    public class Program
    {
        public record ServiceAddress(string ServerUrl);

        public record RegisteredService(bool Running, bool Registered, List<ServiceAddress> Addresses);

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;
            var app = builder.Build();
            var authenticationServices = new ConcurrentQueue<RegisteredService>();

            app.MapPost("api/v2/Registration/AuthenticationServices", (RegisteredService service) => authenticationServices.Enqueue(service));
            app.MapGet("api/v2/Registration/AuthenticationServices", () => authenticationServices.ToArray());

            app.MapPost("ids/connect/token", ([FromForm] string username) =>
            {
                if (string.IsNullOrEmpty(username)) return Results.BadRequest();

                var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
                {
                    Issuer = configuration["Sts:Issuer"],
                    Subject = new ClaimsIdentity(new[] { new Claim("sub", username), new Claim("name", username) }),
                    Expires = DateTime.UtcNow.AddHours(1),
                    SigningCredentials = new SigningCredentials(
                        new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Sts:SigningKey"])), SecurityAlgorithms.HmacSha256)
                });
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
            }).DisableAntiforgery();

            app.Run();
        }
    }
}
