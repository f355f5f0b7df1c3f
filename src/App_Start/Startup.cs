/*
 * Prepares the SQLite database once at start, then builds the request pipeline, whose middleware
 * runs in the order added: a database context and a user manager per request, then bearer-token
 * issuing and checking, then Web API with attribute routes.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Http;
using AukcniSystemAPI.Models;
using AukcniSystemAPI.Providers;
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;
using Owin;

namespace AukcniSystemAPI
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            using (var dbContext = new AukcniSystemEntities())
            {
                // Prázdná databáze dostane tabulky a výchozí řádky z App_Data/schema.sql
                if (dbContext.Database.SqlQuery<long>("SELECT COUNT(*) FROM sqlite_master").Single() == 0)
                {
                    // sqlite_master lists every table, index, view and trigger, so the script runs
                    // only on a database with no objects at all; a database holding any object is
                    // left untouched.
                    dbContext.Database.ExecuteSqlCommand(File.ReadAllText(AppContext.BaseDirectory + "App_Data/schema.sql"));
                }
            }

            app.CreatePerOwinContext<AukcniSystemEntities>((options, context) => new AukcniSystemEntities());
            // Must follow the line above, because Create reads the database context that line
            // stores for the request.
            app.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            app.UseOAuthBearerTokens(new OAuthAuthorizationServerOptions
            {
                TokenEndpointPath = new PathString("/Token"),
                AuthorizeEndpointPath = new PathString("/Authorize"),
                Provider = new ApplicationOAuthProvider("self"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(14),
                AllowInsecureHttp = true
            });

            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            app.UseWebApi(config);
        }
    }
}
