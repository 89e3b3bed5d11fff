using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace GaltaTix.Tests
{
    /// <summary>
    /// A browser on the running staff site: keeps cookies, follows redirects, and sends Ajax posts as the pages do.
    /// </summary>
    public class Browser
    {
        public static readonly string Site = ConfigurationManager.AppSettings["SiteUrl"];
        public static readonly string Sso = ConfigurationManager.AppSettings["SsoUrl"];
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        /// <summary>Where the last request ended after its redirects.</summary>
        public Uri Location { get; private set; }

        public string Get(string url, bool ajax = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Absolute(url));
            if (ajax) request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            return Send(request);
        }

        public string Post(string url, Dictionary<string, string> form, bool ajax = true)
        {
            return Post(url, new FormUrlEncodedContent(form), ajax);
        }

        public string Post(string url, HttpContent content, bool ajax = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Absolute(url)) { Content = content };
            if (ajax) request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            return Send(request);
        }

        /// <summary>A download: its bytes and content type.</summary>
        public byte[] Download(string url, out string contentType)
        {
            using (var response = client.GetAsync(Absolute(url)).Result)
            {
                contentType = response.Content.Headers.ContentType?.MediaType;
                return response.Content.ReadAsByteArrayAsync().Result;
            }
        }

        /// <summary>The anti-forgery token of a page's form.</summary>
        public string Token(string page)
        {
            return Regex.Match(Get(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        }

        /// <summary>Asks for page, signs in on the sign-on page it is sent to, and answers the page it lands on.</summary>
        public string SignIn(string account, string password, string page = "/Login/Index")
        {
            Get(page);
            string service = Uri.UnescapeDataString(Regex.Match(Location.Query, "service=([^&]+)").Groups[1].Value);
            return Post(Sso + "/Login/Index", new Dictionary<string, string> { { "service", service }, { "account", account }, { "password", password } }, false);
        }

        public static Browser SignedIn(string account, string password)
        {
            var browser = new Browser();
            browser.SignIn(account, password);
            return browser;
        }

        string Send(HttpRequestMessage request)
        {
            using (var response = client.SendAsync(request).Result)
            {
                Location = response.RequestMessage.RequestUri;
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        static string Absolute(string url) => url.StartsWith("http") ? url : Site + url;
    }
}
