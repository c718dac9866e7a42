/*
 * Records the URI, HTTP status and response text of a failed request. The URI-based constructors
 * use the URI string as the exception message, and the body goes into RequestMessage. Other
 * constructors accept a plain message or a WebException.
 */
using System;
using System.IO;
using System.Net;

namespace Meldator.Bim2.Common.Api.ApiClientBase.Exceptions
{
    public class RequestFailedException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }
        public string RequestMessage { get; private set; }
        public Uri Uri { get; private set; }

        public RequestFailedException()
        {
        }

        public RequestFailedException(Uri url)
            : base(url.ToString())
        {
            this.Uri = url;
        }

        /// <summary>
        /// Delegates with an empty body, so RequestMessage is "" rather than null.
        /// </summary>
        public RequestFailedException(Uri url, HttpStatusCode statusCode)
            : this(url, statusCode, "")
        {
        }

        public RequestFailedException(Uri url, HttpStatusCode statusCode, string body)
            : base(url.ToString())
        {
            this.Uri = url;
            this.StatusCode = statusCode;
            this.RequestMessage = body;
        }

        /// <summary>
        /// The message is stored both as Message and as RequestMessage; Uri and StatusCode keep
        /// their defaults.
        /// </summary>
        public RequestFailedException(string message) : base(message)
        {
            this.RequestMessage = message;
        }

        public RequestFailedException(WebException exception) : base(GetResponseText(exception.Response), exception)
        {
        }

        /// <summary>
        /// A null or non-HTTP response gives an empty string; otherwise the whole response stream
        /// is read as text.
        /// </summary>
        private static string GetResponseText(WebResponse response)
        {
            if (response is HttpWebResponse httpResponse)
                using (Stream data = httpResponse.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(data);
                    return reader.ReadToEnd();
                }
            else return string.Empty;
        }
    }
}
