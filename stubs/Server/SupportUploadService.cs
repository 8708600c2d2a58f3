// Stand-in for the support-log service …/SupportUpload.svc (SOAP 1.1, as WCF's BasicHttpBinding sends it):
// IsRefNoValid, GetMissingParts and DoUpload. Reference numbers are the lines of
// <data>/SupportUpload/RefNumbers.txt; the parts of an upload are kept in <data>/SupportUpload/<ref>/ and
// joined into <data>/SupportUpload/<ref>.zip when the last one arrives, which marks the number used.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public static class SupportUploadService
{
    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Tns = "http://tempuri.org/";
    static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
    static readonly object Gate = new object();

    public static void MapSupportUpload(this IEndpointRouteBuilder app, string dataFolder)
    {
        string folder = Path.Combine(dataFolder, "SupportUpload");
        Directory.CreateDirectory(folder);
        app.MapPost("/SupportUpload.svc", async (HttpContext ctx) =>
        {
            XElement request = XDocument.Load(ctx.Request.Body).Root.Element(Soap + "Body").Elements().First();
            string refNumber = ((string)request.Element(Tns + "refNumber") ?? string.Empty).Trim();
            XElement reply;
            lock (Gate)
            {
                string error = CheckRef(folder, refNumber);
                switch (request.Name.LocalName)
                {
                    case "IsRefNoValid":
                        reply = Reply("IsRefNoValidResponse", new XElement(Tns + "IsRefNoValidResult", error == "RefNoValid"), new XElement(Tns + "ErrorCode", error));
                        break;
                    case "GetMissingParts":
                        int count = (int)request.Element(Tns + "SectionsCount");
                        int[] missing = error == "RefNoValid" ? Parts.Missing(Path.Combine(folder, refNumber), count) : new int[0];
                        reply = Reply("GetMissingPartsResponse", new XElement(Tns + "GetMissingPartsResult", error == "RefNoValid"),
                            new XElement(Tns + "MissingSections", new XAttribute(XNamespace.Xmlns + "a", Arrays), missing.Select(p => new XElement(Arrays + "int", p))),
                            new XElement(Tns + "ErrorCode", error == "RefNoValid" ? "NoError" : error));
                        break;
                    case "DoUpload":
                        reply = Reply("DoUploadResponse", new XElement(Tns + "ErrorCode", error == "RefNoValid" ? Upload(folder, refNumber, request) : error));
                        break;
                    default:
                        ctx.Response.StatusCode = 500;
                        reply = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", "Unknown operation " + request.Name.LocalName));
                        break;
                }
            }
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            await ctx.Response.WriteAsync(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", reply))).ToString(SaveOptions.DisableFormatting));
        });
    }

    static XElement Reply(string name, params object[] content)
    {
        return new XElement(Tns + name, new XAttribute("xmlns", Tns.NamespaceName), content);
    }

    static string CheckRef(string folder, string refNumber)
    {
        string refFile = Path.Combine(folder, "RefNumbers.txt");
        bool known = refNumber.Length > 0 && File.Exists(refFile) && File.ReadAllLines(refFile).Any(l => l.Trim() == refNumber);
        if (!known)
        {
            return "RefNoInvalid";
        }
        return File.Exists(Path.Combine(folder, refNumber + ".zip")) ? "RefNoUsed" : "RefNoValid";
    }

    static string Upload(string folder, string refNumber, XElement request)
    {
        int part = (int)request.Element(Tns + "part");
        int parts = (int)request.Element(Tns + "numberOfParts");
        if (part < 1 || part > parts)
        {
            return "FileUploadError";
        }
        string partFile = Parts.PartFile(Path.Combine(folder, refNumber), part);
        if (File.Exists(partFile))
        {
            return "IsDuplicate";
        }
        Directory.CreateDirectory(Path.GetDirectoryName(partFile));
        File.WriteAllBytes(partFile, Convert.FromBase64String((string)request.Element(Tns + "data") ?? string.Empty));
        return Parts.Join(Path.Combine(folder, refNumber), parts, Path.Combine(folder, refNumber + ".zip")) ? "Success" : "PartialSuccess";
    }
}
