// Stand-in for the vendor's account, licence and web server, which is not rebuilt. Accounts and
// codes live in memory; the mail with the OTP and the support desk are the console.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace LicenseServer
{
    /// <summary>
    /// The body the app posts (its Json model).
    /// </summary>
    public class Request
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public int Otp { get; set; }
        public string AppName { get; set; }
        public string AppCode { get; set; }
        public string AppId { get; set; }
        public string AppRelease { get; set; }
        public string KeyId { get; set; }
        public string MachineId { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }

    public record License(bool Registered, string AppVariant, string LicenseStatus, string KeyId, string UpdateMsg, string CustomMsg);

    public record Answer(string title, string msg, License LicenseInfo = null);

    public record Account(string Name, string Email, string MachineId);

    public sealed class StubServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, int> otps = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        public void Start(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The code kept for an email, or null.
        /// </summary>
        public int? KeptOtp(string email)
        {
            return otps.TryGetValue(email, out int code) ? code : null;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Request failed: " + ex.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod == "GET")
            {
                if (path == "se.json")
                {
                    Write(context, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "se.json")), "application/json");
                }
                else
                {
                    Write(context, "<html><body><h1>" + WebUtility.HtmlEncode(path) + "</h1><p>Stand-in for the vendor's page.</p></body></html>", "text/html");
                }
                return;
            }

            Request data;
            try
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    data = JsonSerializer.Deserialize<Request>(reader.ReadToEnd());
                }
            }
            catch (JsonException)
            {
                data = null;
            }
            Answer answer = data == null ? new Answer("FAILED", "The request is not valid JSON.") : Route(path, data);
            Write(context, JsonSerializer.Serialize(answer), "application/json");
        }

        private Answer Route(string path, Request data)
        {
            string email = data.Email ?? "";
            switch (path)
            {
                case "api/otp":
                    if (email.Length == 0)
                    {
                        return new Answer("FAILED", "Email is missing.");
                    }
                    int code = Random.Shared.Next(100000, 1000000);
                    otps[email] = code;
                    Console.WriteLine("OTP for " + email + ": " + code);
                    return new Answer("SUCCESS", "The OTP code has been sent to " + email + ".");

                case "api/signup":
                    if (KeptOtp(email) != data.Otp)
                    {
                        return new Answer("FAILED", "The OTP code is not valid.");
                    }
                    if (!accounts.TryAdd(email, new Account(data.Name, email, data.MachineId)))
                    {
                        return new Answer("FAILED", "An account with this email already exists.");
                    }
                    return new Answer("SUCCESS", "Your account has been created.");

                case "api/verify":
                    if (!accounts.ContainsKey(email))
                    {
                        return new Answer("FAILED", "No account with this email.");
                    }
                    return new Answer("SUCCESS", "Login verified.", new License(false, "Trial", "App is not registered.", "", "", ""));

                case "api/activate":
                    return new Answer("FAILED", "The registration key is not valid.");

                case "api/contact":
                    if (email.Length == 0 || string.IsNullOrEmpty(data.Message))
                    {
                        return new Answer("FAILED", "Email and message are needed.");
                    }
                    Console.WriteLine("Message (" + data.Type + ") from " + email + ": " + data.Message);
                    return new Answer("SUCCESS", "Your message has been sent.");

                default:
                    return new Answer("FAILED", "Unknown request: " + path);
            }
        }

        private static void Write(HttpListenerContext context, string text, string type)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
