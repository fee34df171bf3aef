// Stand-in for the Unity engine (UnityEngine.WWW): a real HTTP GET run in the background. A
// coroutine that yields it resumes once the request has finished, well or not.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public sealed class WWW : IEnumerator
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;
        /// <summary>The response body, and why the request failed (null when it did not).</summary>
        internal string text, error;

        public WWW(string url)
        {
            request = Fetch(url);
        }

        async Task Fetch(string url)
        {
            try
            {
                using (var response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        /// <summary>Form-style escaping in UTF-8: a space becomes '+', other reserved bytes %xx.</summary>
        public static string EscapeURL(string s)
        {
            return HttpUtility.UrlEncode(s);
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !isDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}
