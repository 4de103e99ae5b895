// Version-service stand-in (stubs/server): answers, over https on localhost, the SOAP 1.1 calls that
// Tallarix makes through BasicHttpBinding to the vendor's VersionManagement and Logging services.
// It is not the vendor's service; every answer is worked out from the files of its data folder
// (see Service.cs and the README).
//
//   dotnet VersionServer.dll --port 5443 --data DIR --cert localhost.pfx
using System.Xml.Linq;
using VersionServer;

var builder = WebApplication.CreateBuilder(args);
int port = int.Parse(builder.Configuration["port"] ?? "5443");
string cert = builder.Configuration["cert"];
var service = new Service(builder.Configuration["data"] ?? "data");
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ListenLocalhost(port, listen => listen.UseHttps(cert, "")));

var app = builder.Build();
XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";

async Task Answer(HttpContext context, string contract)
{
    var action = context.Request.Headers["SOAPAction"].ToString().Trim('"');
    var request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
    var wrapper = request.Root.Element(soap + "Body")?.Elements().FirstOrDefault();
    var operation = action.StartsWith("http://tempuri.org/" + contract + "/") ? action.Substring(action.LastIndexOf('/') + 1) : "";
    XElement body;
    try
    {
        body = service.Call(operation, wrapper?.Elements().FirstOrDefault());
        context.Response.StatusCode = 200;
    }
    catch (Exception e)
    {
        body = new XElement(soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", e.Message));
        context.Response.StatusCode = 500;
    }
    context.Response.ContentType = "text/xml; charset=utf-8";
    var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap), new XElement(soap + "Body", body));
    await context.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting));
}

app.MapPost("/VersionManagement/v1/basic", context => Answer(context, "IVersionManagement"));
app.MapPost("/Logging/v1/basic", context => Answer(context, "ILogging"));
app.Run();
