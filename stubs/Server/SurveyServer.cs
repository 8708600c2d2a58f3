// Stand-in for the survey server …/CyveNexServer/WebServiceSurveys.asmx (SOAP 1.1, namespace
// http://www.talvefen.com/). Its data folder holds:
//   users.txt                      one user a line: name|SHA-256 of the password (Base64)|active, disabled or moved
//   Users/<name>/Key.xml           the user's results key pair (RSA 1024), made on the first key request
//   Users/<name>/Surveys/surveys.txt   the surveys offered to the user, one a line: id|version|Live, Paused or Closed|display name
//   Users/<name>/Surveys/<id>.zip  the survey's files (a line removed = the survey withdrawn)
//   Users/<name>/Results/<response id>.zip (+ .meta.xml)  the uploaded results, joined from their chunks
//   Uploads/<response id>/<n>.part the chunks of an upload still in progress
// Passwords arrive RSA-encrypted (PKCS#1, Base64) with the public half of ServerKey, as the app sends them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public static class SurveyServer
{
    const string ServerKey = "<RSAKeyValue><Modulus>kM+YeQAZElfkYUxrHHMEhGmcXr3SfMudGzP4kvuxiTgqI2H7HnU9K4VpeSfjDQHt5pK6e/RICHMG8Sm1g2i16wXQFzt/9l8ZlMXoW6+GWvtjN46Q2Nu3AXEzFuNxgKTtQ9Wi9joz+NMUszzRUcvgvM9H8OXRNf8csZGPZgXPHbP+MK3RpfVGTLl/llpBEv1SUB7vUsd8QGA9AGeMOwuBts94Rb9AQC7AY6lauvpexx/skUyvAGg7WceBL3BoLKpoqDNpatV6IFnbGIMgVKHArWcrlljCfz+Zt1oCCPOSIC4sZF+sjbc8xm16F7BV2DiWPBKFq/FkdiwxhArERXbldQ==</Modulus><Exponent>AQAB</Exponent><P>y7LGYHUuzOkaowWDit45wSB3ni6efpo1fom+0lWe29OD2esW/qiA0oX+nyYSy9sPMd9QhvoZQAvWSBaxrtGpZdduxfHxcI0ppRswuhBAnrcvxjDWW+MBSCgrT9Q2SEXnTUro321YYDpZr455U0imGbGNUSTdplRglOm5NO7GmHM=</P><Q>tf4csv1JlbK+D1fm/AbXNwU4Zowb/I9W73Tdhq2lGDb5OJIpqTNEXIUXl03JHCo3MVGKMCTx0Wsoe9SmdO1vEsSUZY3/PxnAfiM8yUaHF4Rpb7NCiyUg0leN/HNzv18yxwal8nXe4y3FxN1avAg5EHT/oPpB49B7Aeilx08n2Hc=</Q><DP>EV/gV93m7gd8BCe2PqQR3Q095ronPrk8ktyA8EPpVurFtlK9FV+eDVbsjvqaY9T9iM15euneOX5I+sEkyrqLbmpfwnaOl4ES6khVcaltOZx6cLc9sXy9YUA74YVCVAvSXN9k2ZnkDeEsQTMv2hC6SjrAyQkR9tv/mPQOnhs3yU0=</DP><DQ>fFRRfuYSszYdKZY/ssVpmajzUvs801mJZqVMAYn3U4ea0s7nrzPa6+nwp+j4D0m30vWFlkZm/U5bpd0sqozaaNPrHUXYrl8FZibkjAymlaZb8XdhanW+6nPuCB1HYeHDarxb+jwUPNc0WL1wEyz67wc+69aL1PrEThWFy5eD/Rk=</DQ><InverseQ>GMgVgA/58ZCfyOyd5l2k1zt+6tC7sdBujIvGVlblFi+fSpJMf740UEg2x3fyqTb36+5RVqG8k3Jdkmm9IY5rkijyWpsUgzk1M7q8NCkSq6SexnZNHs+cHWADknuJOXQHhf37l0jYPeFbuA06fN6GUa10vusVX0YGQGZ/tbRlfCY=</InverseQ><D>Fs9MUgrs6BHGHHlgCcwoMv87rUSzKgschRNrnSNeNKIPKSGe345SA0/xbC8XOY5LPd1w2GODESmlN0l9mORee1WgEHjD0DfsnJ2L2x1LyXr9htvC/xWkvupoxLswvrW71cqJ78T9OL1u7kivI/Y8QSFZUJ2ylZHIoEOwVb6mgCQELlDuIsgSSWMvkD9akS9AiJyOAUNTH5hfbAXo3GlnbHRSKgGe2XozdcM/nKA0zpYIaJOrGumE1n8OKPK1nJi3OgRDTIObTQOG7ygmYWn96S0q/VfHpvyTdFyxJHAECx0AKb6SIvcjfXJGvGpnBZzVRJKUykKn49UReNj5Gg6pZQ==</D></RSAKeyValue>";

    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Tns = "http://www.talvefen.com/";
    static readonly object Gate = new object();

    // The reply codes of the app's REPLY_CODES.
    const int SUCCESS = 0, LOGINFAILED = 2, SURVEYMISSING = 3, SURVEYZIPMISSING = 7, VERSIONWRONG = 8,
        PASSWORDDECRYPTIONFAILED = 9, PARTIALSUCCESS = 10, USER_DISABLED = 12, USER_MOVED = 13;

    public static void MapSurveyServer(this IEndpointRouteBuilder app, string data)
    {
        app.MapPost("/CyveNexServer/WebServiceSurveys.asmx", async (HttpContext ctx) =>
        {
            XElement request = (await XDocument.LoadAsync(ctx.Request.Body, LoadOptions.None, ctx.RequestAborted)).Root.Element(Soap + "Body").Elements().First();
            XElement reply;
            lock (Gate)
            {
                reply = Handle(data, request.Name.LocalName, name => request.Element(Tns + name));
            }
            if (reply == null)
            {
                ctx.Response.StatusCode = 500;
                reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + request.Name.LocalName));
            }
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            await ctx.Response.WriteAsync(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply))).ToString(SaveOptions.DisableFormatting));
        });
    }

    static XElement Handle(string data, string operation, Func<string, XElement> arg)
    {
        string user = (string)arg("Username");
        string password = (string)arg("EncryptedPassword") ?? (string)arg("Password");
        switch (operation)
        {
            case "IntUserLogin":
            {
                int code = CheckLogin(data, user, password);
                string session = code == SUCCESS ? Guid.NewGuid().ToString() : string.Empty;
                if (code == SUCCESS)
                    File.AppendAllText(Path.Combine(UserFolder(data, user), "Devices.txt"), (string)arg("DeviceId") + Environment.NewLine);
                return Reply(operation, ("Result", code == SUCCESS), ("ErrorCode", code), ("Message", session));
            }
            case "IntUserLogout":
            {
                int code = CheckLogin(data, user, password);
                if (code == SUCCESS)
                {
                    string devices = Path.Combine(UserFolder(data, user), "Devices.txt");
                    if (File.Exists(devices))
                        File.WriteAllLines(devices, File.ReadAllLines(devices).Where(d => d != (string)arg("DeviceId")));
                }
                return Reply(operation, ("Result", code == SUCCESS), ("ErrorCode", code));
            }
            case "IntGetEncryptionKey":
            {
                int code = CheckLogin(data, user, password);
                RSA key = code == SUCCESS ? UserKey(data, user) : null;
                return Reply(operation, ("IntGetEncryptionKeyResult", code), ("Serial", key == null ? "" : KeySerial(key)), ("PublicKey", key == null ? "" : key.ToXmlString(false)));
            }
            case "IntGetSurveysAvailable":
            {
                int code = CheckLogin(data, user, password);
                var surveys = code == SUCCESS ? Surveys(data, user) : new List<Survey>();
                return Reply(operation, ("ErrorCode", code), ("filedetails", surveys.Select(s => new XElement(Tns + "SurveyInfo",
                    new XElement(Tns + "Id", s.Id), new XElement(Tns + "DisplayName", s.Name), new XElement(Tns + "FileName", s.Id + ".zip"),
                    new XElement(Tns + "ServerPath", "Users/" + user + "/Surveys"), new XElement(Tns + "Version", s.Version),
                    new XElement(Tns + "FileLength", File.Exists(s.Zip) ? new FileInfo(s.Zip).Length : 0), new XElement(Tns + "WebHostVersion", 1), new XElement(Tns + "Status", s.Status)))));
            }
            case "IntGetSurvey":
            case "IntGetSurveySection":
            {
                string result = operation + "Result";
                int code = CheckLogin(data, user, password);
                if (code != SUCCESS)
                    return Reply(operation, (result, code));
                Survey survey = Surveys(data, user).FirstOrDefault(s => s.Id == (string)arg("Folder"));
                if (survey == null || !File.Exists(survey.Zip))
                    return Reply(operation, (result, survey == null ? SURVEYMISSING : SURVEYZIPMISSING));
                byte[] zip = File.ReadAllBytes(survey.Zip);
                if (operation == "IntGetSurvey")
                    return Reply(operation, (result, SUCCESS), ("bfile", zip));
                if ((string)arg("Version") != survey.Version)
                    return Reply(operation, (result, VERSIONWRONG));
                int start = Math.Min((int)arg("Start"), zip.Length);
                return Reply(operation, (result, SUCCESS), ("bfile", zip[start..Math.Min(zip.Length, start + (int)arg("Length"))]));
            }
            case "GetCapabilities":
                return Reply(operation, ("capabilities", new XElement(Tns + "ServerCapability", "EmailAlerts")), ("ErrorCode", SUCCESS));
            case "IntGetMissingResultSections":
            {
                string id = (string)arg("ResponseId");
                int count = (int)arg("SectionsCount");
                bool done = Directory.GetFiles(Path.Combine(data, "Users"), id + ".zip", SearchOption.AllDirectories).Length > 0;
                int[] missing = done ? new int[0] : Parts.Missing(UploadFolder(data, id), count);
                return Reply(operation, ("IntGetMissingResultSectionsResult", true), ("MissingSections", missing.Select(p => new XElement(Tns + "int", p))), ("ErrorCode", SUCCESS));
            }
            case "IntUploadResultsWithMetaData":
            {
                int code = CheckLogin(data, user, password);
                if (code == SUCCESS)
                    code = Upload(data, user, arg);
                return Reply(operation, ("Result", code == SUCCESS || code == PARTIALSUCCESS), ("ErrorCode", code));
            }
            case "ResultsFileDelete":
            {
                // The device has deleted its copy: what is left of that upload's chunks goes too.
                string parts = UploadFolder(data, (string)arg("uploadGuid"));
                if (Directory.Exists(parts))
                    Directory.Delete(parts, true);
                return Reply(operation);
            }
        }
        return null;
    }

    static int Upload(string data, string user, Func<string, XElement> arg)
    {
        string id = (string)arg("UploadId");
        int chunk = (int)arg("chunk");
        int chunks = (int)arg("numchunks");
        string surveyId = (string)arg("SurveyGUI");
        if (!Surveys(data, user).Any(s => s.Id == surveyId || s.Name == surveyId))
            return SURVEYMISSING;

        string results = Path.Combine(UserFolder(data, user), "Results");
        string final = Path.Combine(results, id + ".zip");
        string parts = UploadFolder(data, id);
        if (chunk >= 1 && chunk <= chunks)
        {
            Directory.CreateDirectory(parts);
            File.WriteAllBytes(Parts.PartFile(parts, chunk), Convert.FromBase64String((string)arg("data") ?? ""));
        }
        if (File.Exists(final))
            return SUCCESS;
        Directory.CreateDirectory(results);
        if (!Parts.Join(parts, chunks, final))
            return PARTIALSUCCESS;
        new XElement("Upload", new XElement("Survey", surveyId), new XElement("Device", (string)arg("DeviceId")),
            XElement.Parse((string)arg("MetaData") ?? "<MetaData/>")).Save(Path.Combine(results, id + ".meta.xml"));
        return SUCCESS;
    }

    static string UploadFolder(string data, string id)
    {
        return Path.Combine(data, "Uploads", id);
    }

    static XElement Reply(string operation, params (string Name, object Value)[] members)
    {
        return new XElement(Tns + (operation + "Response"), new XAttribute("xmlns", Tns.NamespaceName),
            members.Select(m => new XElement(Tns + m.Name, m.Value is byte[] bytes ? Convert.ToBase64String(bytes) : m.Value)));
    }

    static int CheckLogin(string data, string user, string encryptedPassword)
    {
        string password;
        try
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(ServerKey);
                password = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encryptedPassword ?? ""), RSAEncryptionPadding.Pkcs1));
            }
        }
        catch (CryptographicException)
        {
            return PASSWORDDECRYPTIONFAILED;
        }
        string[] entry = Users(data).FirstOrDefault(u => string.Equals(u[0], user, StringComparison.OrdinalIgnoreCase));
        if (entry == null || entry[1] != HashPassword(password))
            return LOGINFAILED;
        if (entry[2] == "disabled")
            return USER_DISABLED;
        if (entry[2] == "moved")
            return USER_MOVED;
        return SUCCESS;
    }

    static List<string[]> Users(string data)
    {
        string file = Path.Combine(data, "users.txt");
        return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('|')).Where(p => p.Length == 3).ToList() : new List<string[]>();
    }

    static string HashPassword(string password)
    {
        return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
    }

    static string UserFolder(string data, string user)
    {
        string folder = Path.Combine(data, "Users", user.ToLowerInvariant());
        Directory.CreateDirectory(folder);
        return folder;
    }

    static RSA UserKey(string data, string user)
    {
        string file = Path.Combine(UserFolder(data, user), "Key.xml");
        RSA rsa = RSA.Create(1024);
        if (File.Exists(file))
            rsa.FromXmlString(File.ReadAllText(file));
        else
            File.WriteAllText(file, rsa.ToXmlString(true));
        return rsa;
    }

    static string KeySerial(RSA key)
    {
        return Convert.ToHexString(SHA256.HashData(key.ExportParameters(false).Modulus), 0, 8);
    }

    class Survey
    {
        public string Id, Version, Status, Name, Zip;
    }

    static List<Survey> Surveys(string data, string user)
    {
        string folder = Path.Combine(UserFolder(data, user), "Surveys");
        string list = Path.Combine(folder, "surveys.txt");
        if (!File.Exists(list))
            return new List<Survey>();
        return File.ReadAllLines(list).Select(l => l.Split('|', 4)).Where(p => p.Length == 4)
            .Select(p => new Survey { Id = p[0].Trim(), Version = p[1].Trim(), Status = p[2].Trim(), Name = p[3].Trim(), Zip = Path.Combine(folder, p[0].Trim() + ".zip") }).ToList();
    }

    /// <summary>
    /// Adds the user or gives a known user the new password and state.
    /// </summary>
    public static void AddUser(string data, string name, string password, string state = "active")
    {
        Directory.CreateDirectory(data);
        List<string> lines = Users(data).Where(u => !string.Equals(u[0], name, StringComparison.OrdinalIgnoreCase)).Select(u => string.Join("|", u)).ToList();
        lines.Add(name + "|" + HashPassword(password) + "|" + state);
        File.WriteAllLines(Path.Combine(data, "users.txt"), lines);
    }

    /// <summary>
    /// Offers the survey zip to the user as live, replacing a survey of the same id.
    /// </summary>
    public static void AddSurvey(string data, string user, string id, string version, string zip, string displayName)
    {
        string folder = Path.Combine(UserFolder(data, user), "Surveys");
        Directory.CreateDirectory(folder);
        File.Copy(zip, Path.Combine(folder, id + ".zip"), true);
        string list = Path.Combine(folder, "surveys.txt");
        List<string> lines = (File.Exists(list) ? File.ReadAllLines(list) : new string[0]).Where(l => l.Split('|')[0].Trim() != id).ToList();
        lines.Add(id + "|" + version + "|Live|" + displayName);
        File.WriteAllLines(list, lines);
    }
}
