/*
 * Reports a failed HTTP call: NotFound gives a message starting "A NotFound (404)", and StatusCode
 * and Content keep the details for callers.
 */
using System;
using System.Net;

namespace DaldeNex.WebApi.Client
{
    public class WebApiProxyResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public string Content { get; private set; }

        public WebApiProxyResponseException(HttpStatusCode statusCode, string content)
            : base("A " + statusCode + " (" + (int)statusCode + ") http exception occured. See Content for response body.")
        {
            StatusCode = statusCode;
            Content = content;
        }
    }
}
