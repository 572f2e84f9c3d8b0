// Stand-in for the game's config server (SSAPI): a loopback HTTP server that answers GetConfig, GetGrants and RedeemGrants from JSON files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Speaks the game's request protocol: a form with Secret (the AES key, RSA-wrapped with the
/// certificate in ClusterSettings), Iv and Data (the AES-CBC encrypted JSON body); answers
/// {"Status":200,"Data":encrypted JSON} with the same key and IV, or {"Status":n,"Message":text,"Data":""}.
/// The config file is a JSON object of key to value; the grants file maps a device id to a list
/// of {"ID","Type","Subtype","Quantity"}. Both are read at every request. Redeemed grant ids are
/// kept in redeemed.txt beside the grants file (a device id/grant id a line) and no longer sent.
/// </summary>
public class ConfigServer
{
    private HttpListener listener;
    private string configPath;
    private string grantsPath;
    private string redeemedPath;
    private readonly RSA rsa = RSA.Create();

    public ConfigServer()
    {
        rsa.ImportFromPem(ConfigServerKeys.PrivateKeyPem);
    }

    public int Port { get; private set; }
    public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

    public void Start(string configJsonPath, string grantsJsonPath, int port)
    {
        configPath = configJsonPath;
        grantsPath = grantsJsonPath;
        redeemedPath = Path.Combine(Path.GetDirectoryName(grantsJsonPath), "redeemed.txt");
        Port = port;
        listener = new HttpListener();
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(Serve) { IsBackground = true, Name = "ConfigServer" }.Start();
    }

    public void Stop()
    {
        if (listener != null)
        {
            listener.Close();
            listener = null;
        }
    }

    private void Serve()
    {
        HttpListener current = listener;
        while (current.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = current.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string answer = Answer(context.Request);
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    private string Answer(HttpListenerRequest request)
    {
        Dictionary<string, string> form;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            form = reader.ReadToEnd().Split('&').Where(x => x.Length > 0).Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => Decode(x[0]), x => x.Length > 1 ? Decode(x[1]) : "");
        }
        Aes aes = Aes.Create();
        JsonElement body;
        try
        {
            aes.Key = rsa.Decrypt(Convert.FromBase64String(form["Secret"]), RSAEncryptionPadding.Pkcs1);
            aes.IV = Convert.FromBase64String(form["Iv"]);
            string json = Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(form["Data"]), aes.IV));
            body = JsonDocument.Parse(json).RootElement;
        }
        catch (Exception e)
        {
            return Status(400, "Bad request: " + e.Message);
        }

        string method = request.Url.Segments.Last().Trim('/');
        string device = DeviceId(body);
        string data;
        if (method == "GetConfig")
        {
            data = ReadFile(configPath, "{}");
        }
        else if (method == "GetGrants")
        {
            string[] redeemed = ReadFile(redeemedPath, "").Split('\n');
            data = JsonSerializer.Serialize(Grants(device).Where(x => !redeemed.Contains(GrantKey(device, x.GetProperty("ID").GetString()))));
        }
        else if (method == "RedeemGrants")
        {
            File.AppendAllLines(redeemedPath, body.GetProperty("GrantIds").EnumerateArray().Select(id => GrantKey(device, id.GetString())));
            return Status(200, null);
        }
        else
        {
            return Status(404, "Unknown method " + method);
        }
        string encrypted = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(data), aes.IV));
        return "{\"Status\":200,\"Message\":null,\"Data\":\"" + encrypted + "\"}";
    }

    private IEnumerable<JsonElement> Grants(string device)
    {
        JsonElement list;
        JsonElement all = JsonDocument.Parse(ReadFile(grantsPath, "{}")).RootElement;
        return device != null && all.TryGetProperty(device, out list) ? list.EnumerateArray().ToList() : new List<JsonElement>();
    }

    private static string GrantKey(string device, string grantId)
    {
        return device + "/" + grantId;
    }

    private static string DeviceId(JsonElement body)
    {
        JsonElement id;
        return body.TryGetProperty("DeviceId", out id) && id.ValueKind == JsonValueKind.String ? id.GetString() : null;
    }

    private static string ReadFile(string path, string fallback)
    {
        return path != null && File.Exists(path) ? File.ReadAllText(path) : fallback;
    }

    private static string Status(int status, string message)
    {
        // Data is present (empty) so that the client reaches the status check.
        return JsonSerializer.Serialize(new Dictionary<string, object> { { "Status", status }, { "Message", message }, { "Data", "" } });
    }

    private static string Decode(string text)
    {
        return Uri.UnescapeDataString(text.Replace('+', ' '));
    }
}
