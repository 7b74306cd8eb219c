using Newtonsoft.Json;
using SydaBex.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(SydaBex.Service.DataService))]
namespace SydaBex.Service
{
    /// <summary>
    /// Reads lists from the app's media service at App.BaseUrl.
    /// </summary>
    public class DataService
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// GETs App.BaseUrl + url and gives the JSON list of T in Result; on failure IsSuccess is
        /// false and Message tells why.
        /// </summary>
        public async Task<Response> GetAsync<T>(string url, string cacheKey, int expireDays, bool forceRefresh)
        {
            try
            {
                var json = await client.GetStringAsync(App.BaseUrl + url);
                return new Response { IsSuccess = true, Result = JsonConvert.DeserializeObject<List<T>>(json) };
            }
            catch (Exception ex)
            {
                return new Response { IsSuccess = false, Message = ex.Message };
            }
        }
    }
}
