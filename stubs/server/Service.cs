// Version-service stand-in (stubs/server): the operations, worked out from the data folder.
//   firmware/  firmware files named PREFIX_VERSION_PRODUCT_REST (e.g. fw_2.2.0_UAV200_a.amn)
//   clients/   client installers named NAME_VERSION.EXT, and lowest.txt: the lowest supported version
//   clienttypes.txt, cardtypes.txt  lines "uid=Type" and "serial=Type"; others are Regular
//   log.txt    every logged message is appended here
using System.Xml.Linq;

namespace VersionServer;

public class Service
{
    private static readonly XNamespace Tempuri = "http://tempuri.org/";
    private static readonly XNamespace Contracts = "http://schemas.datacontract.org/2004/07/Obdafen.ClientWebApi.Contracts";
    private static readonly XNamespace Shared = "http://schemas.datacontract.org/2004/07/Obdafen.Shared";
    private readonly string _data;
    private readonly object _logLock = new object();

    public Service(string data)
    {
        _data = data;
    }

    public XElement Call(string operation, XElement request)
    {
        switch (operation)
        {
            case "CheckForNewVersion": return CheckForNewVersion(request);
            case "GetNewVersion": return GetNewVersion(request);
            case "CheckClientVersion": return CheckClientVersion(request);
            case "GetNewClientVersion": return GetNewClientVersion();
            case "CheckClientType": return Result(operation, Typed(Lookup("clienttypes.txt", Value(request, "uid")), Shared));
            case "CheckCardType": return Result(operation, Typed(Lookup("cardtypes.txt", Value(request, "Serial")), Shared));
            case "SendLogMessage": return SendLogMessage(request);
            default: throw new InvalidOperationException("Unknown operation '" + operation + "'");
        }
    }

    /// <summary>The text of the descendant reached through these local names, or null.</summary>
    private static string Value(XElement element, params string[] path)
    {
        foreach (var name in path)
            element = element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        return element?.Value;
    }

    private static XElement Result(string operation, params object[] members) =>
        new XElement(Tempuri + (operation + "Response"),
            new XElement(Tempuri + (operation + "Result"), new XAttribute(XNamespace.Xmlns + "a", Contracts), members));

    private static XElement Typed(string type, XNamespace ns) =>
        new XElement(Contracts + "Type", new XElement(ns + "Type", type));

    private static Version ParseVersion(string text) => Version.TryParse(text, out var v) ? v : new Version(0, 0);

    /// <summary>The newest firmware file for the product, with its version, or null.</summary>
    private (string Path, Version Version)? NewestFirmware(string productId)
    {
        var dir = Path.Combine(_data, "firmware");
        if (!Directory.Exists(dir) || string.IsNullOrEmpty(productId))
            return null;
        return Directory.GetFiles(dir)
            .Select(path => (Path: path, Parts: System.IO.Path.GetFileName(path).Split('_')))
            .Where(f => f.Parts.Length > 2 && string.Equals(f.Parts[2], productId, StringComparison.OrdinalIgnoreCase))
            .Select(f => ((string Path, Version Version)?)(f.Path, ParseVersion(f.Parts[1])))
            .OrderByDescending(f => f.Value.Version)
            .FirstOrDefault();
    }

    private XElement CheckForNewVersion(XElement request)
    {
        var newest = NewestFirmware(Value(request, "Product", "ProductId"));
        if (newest == null)
            return Result("CheckForNewVersion", new XElement(Contracts + "GeneralData", new XElement(Contracts + "Message", "Product not found")),
                new XElement(Contracts + "NewVersionExists", false));
        var card = ParseVersion(Value(request, "Card", "CardFWVersion"));
        var version = newest.Value.Version;
        return Result("CheckForNewVersion",
            new XElement(Contracts + "ActiveVersion", version.ToString()),
            new XElement(Contracts + "GeneralData"),
            new XElement(Contracts + "NewVersionExists", version > card));
    }

    private XElement GetNewVersion(XElement request)
    {
        var newest = NewestFirmware(Value(request, "Product", "ProductId"));
        if (newest == null)
            return Result("GetNewVersion");
        return Result("GetNewVersion",
            new XElement(Contracts + "NewVersionFileBytes", Convert.ToBase64String(File.ReadAllBytes(newest.Value.Path))),
            new XElement(Contracts + "NewVersionFileName", Path.GetFileName(newest.Value.Path)));
    }

    /// <summary>The newest installer in clients/ by the version after the last '_'.</summary>
    private (string Path, Version Version)? NewestClient()
    {
        var dir = Path.Combine(_data, "clients");
        if (!Directory.Exists(dir))
            return null;
        return Directory.GetFiles(dir)
            .Where(path => Path.GetFileName(path) != "lowest.txt")
            .Select(path => ((string Path, Version Version)?)(path, ParseVersion(Path.GetFileNameWithoutExtension(path).Split('_').Last())))
            .OrderByDescending(c => c.Value.Version)
            .FirstOrDefault();
    }

    private XElement CheckClientVersion(XElement request)
    {
        var current = ParseVersion(Value(request, "Client", "CurrentClientVersion"));
        var lowestFile = Path.Combine(_data, "clients", "lowest.txt");
        var lowest = File.Exists(lowestFile) ? ParseVersion(File.ReadAllText(lowestFile).Trim()) : new Version(0, 0);
        var newest = NewestClient();
        string status = current < lowest ? "Obsolete" : newest != null && newest.Value.Version > current ? "NewerAvailable" : "Current";
        return Result("CheckClientVersion", new XElement(Contracts + "VersionStatus", status));
    }

    private XElement GetNewClientVersion()
    {
        var newest = NewestClient();
        return newest == null ? Result("GetNewClientVersion")
            : Result("GetNewClientVersion", new XElement(Contracts + "NewVersionFileBytes", Convert.ToBase64String(File.ReadAllBytes(newest.Value.Path))));
    }

    /// <summary>The type listed for the key in the file, Regular when it is not listed.</summary>
    private string Lookup(string file, string key)
    {
        var path = Path.Combine(_data, file);
        if (File.Exists(path) && !string.IsNullOrEmpty(key))
        {
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('=', 2);
                if (parts.Length == 2 && parts[0].Trim() == key)
                    return parts[1].Trim();
            }
        }
        return "Regular";
    }

    private XElement SendLogMessage(XElement message)
    {
        var line = string.Join(" | ",
            Value(message, "LogData", "LocalDateTime"),
            Value(message, "LogData", "Type"),
            Value(message, "LogData", "ClientAppVersion"),
            Value(message, "LogData", "Connectivity"),
            Value(message, "LogData", "ProductData", "ProductId"),
            Value(message, "LogData", "CardData", "CardSerialNumber"),
            Value(message, "LogData", "CardData", "CardFWVersion"),
            Value(message, "ExtendedCardData", "Subregion"),
            Value(message, "ExtendedCardData", "BandWidth"),
            string.Join(",", message?.Elements().FirstOrDefault(e => e.Name.LocalName == "ExtendedCardData")?
                .Elements().FirstOrDefault(e => e.Name.LocalName == "RegisteredDevices")?.Elements().Select(e => e.Value) ?? Enumerable.Empty<string>()),
            Value(message, "Message"));
        lock (_logLock)
        {
            Directory.CreateDirectory(_data);
            File.AppendAllText(Path.Combine(_data, "log.txt"), line + Environment.NewLine);
        }
        return Result("SendLogMessage");
    }
}
