/*
 * Configures the web host's services and request pipeline: controllers with XML formatters, one
 * CamProcessor shared by all requests, and a Swagger UI that exists only when the process runs
 * under the user domain "ard".
 */
using Sydevan.CAM.SDK;
using Sydevan.CAM.SDK.Entities.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Text;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace CI_RestServer
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;

            domainName = Environment.UserDomainName;

            // Registering the code-pages provider makes legacy Windows code pages available to
            // Encoding.GetEncoding for the rest of the process.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public IConfiguration Configuration { get; }

        private string domainName { get; set; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();

            services.AddMvcCore().AddXmlSerializerFormatters();
            // As a singleton, the same CamProcessor instance serves every request for the host's
            // lifetime.
            services.AddSingleton<ICamProcessor, CamProcessor>();

            // Swagger services are added under the same domain check used in Configure, because
            // the Swagger middleware needs them registered.
            if (domainName?.Equals("ard") ?? false)
            {
                services.AddSwaggerGen();
            }
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Routing must come before authorization and endpoint mapping so that both know which
            // controller action was matched.
            app.UseRouting();
            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });

            if (domainName?.Equals("ard") ?? false)
            {
                app.UseSwagger()
            .UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "CAM CENTER V1");
                // An empty prefix serves the Swagger UI at the site root.
                c.RoutePrefix = string.Empty;
                c.DocumentTitle = "CAM CENTER API";
            });
            }
        }

    }
}
