using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObsaTra.Models;

namespace ObsaTra
{
    /// <summary>
    /// Talks to the licence server: sign-up, registration and the licence check at login.
    /// </summary>
    public static class LicenseClient
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Posts data as JSON to server joined with path and reads the answer whatever its status.
        /// Any failure gives a title containing "Error" and a msg saying what failed.
        /// </summary>
        public static async Task<Response<object>> PostRequest(Json data, string path, string server)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                using (HttpResponseMessage answer = await client.PostAsync(new Uri(new Uri(server), path), content))
                {
                    string body = await answer.Content.ReadAsStringAsync();
                    Response<object> resp = JsonConvert.DeserializeObject<Response<object>>(body);
                    if (resp == null || resp.title == null)
                    {
                        return new Response<object> { title = "Error", msg = "The server's answer is not a licence response (HTTP " + (int)answer.StatusCode + ")." };
                    }
                    return resp;
                }
            }
            catch (Exception ex)
            {
                return new Response<object> { title = "Error", msg = "The licence server could not be reached: " + ex.Message };
            }
        }
    }
}
