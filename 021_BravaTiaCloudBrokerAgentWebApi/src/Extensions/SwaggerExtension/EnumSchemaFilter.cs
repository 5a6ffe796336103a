/*
 * Rewrites the schema of every enum type to list member names as strings instead of numeric
 * values; for an enum with members Red and Blue, the schema becomes a string with the values Red
 * and Blue.
 */
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.SwaggerExtension
{
    public class EnumSchemaFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            if (!context.Type.IsEnum)
            {
                return;
            }

            schema.Enum.Clear();
            Enum.GetNames(context.Type)
                   .ToList()
                   .ForEach(name => schema.Enum.Add(new OpenApiString(name)));
            schema.Type = "string";
            schema.Format = string.Empty;
        }
    }
}
