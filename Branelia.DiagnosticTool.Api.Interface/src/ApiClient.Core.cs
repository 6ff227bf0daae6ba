namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    #pragma warning disable 1591

    public partial class ApiClient
    {
        private string _baseUrl = "";
        private System.Net.Http.HttpClient _httpClient;
        private System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;

        public ApiClient(string baseUrl, System.Net.Http.HttpClient httpClient)
        {
            BaseUrl = baseUrl;
            _httpClient = httpClient;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => new Newtonsoft.Json.JsonSerializerSettings());
        }

        public string BaseUrl
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }

        protected struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                this.Object = responseObject;
                this.Text = responseText;
            }

            public T Object { get; }

            public string Text { get; }
        }

        protected virtual async System.Threading.Tasks.Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(System.Net.Http.HttpResponseMessage response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Threading.CancellationToken cancellationToken)
        {
            if (response == null || response.Content == null)
            {
                return new ObjectResponseResult<T>(default(T), string.Empty);
            }

            var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                var typedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, JsonSerializerSettings);
                return new ObjectResponseResult<T>(typedBody, responseText);
            }
            catch (Newtonsoft.Json.JsonException exception)
            {
                var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
                throw new ApiException(message, (int)response.StatusCode, responseText, headers, exception);
            }
        }

        protected Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { get { return _settings.Value; } }

        private string ConvertToString(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return "";
            }

            if (value is System.Enum)
            {
                return System.Convert.ToString(value, cultureInfo);
            }
            else if (value is bool)
            {
                return System.Convert.ToString((bool)value, cultureInfo).ToLowerInvariant();
            }
            else if (value is System.DateTimeOffset)
            {
                return ((System.DateTimeOffset)value).ToString("o", cultureInfo);
            }

            var result = System.Convert.ToString(value, cultureInfo);
            return result == null ? "" : result;
        }

        /// <summary>
        /// Builds the request url from the path and the query given as name, value pairs; a null value is left out.
        /// </summary>
        private string BuildUrl(string path, params object[] query)
        {
            var urlBuilder = new System.Text.StringBuilder();
            urlBuilder.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append(path).Append("?");
            for (var i = 0; i < query.Length; i += 2)
            {
                if (query[i + 1] != null)
                {
                    urlBuilder.Append(System.Uri.EscapeDataString((string)query[i]).Replace("%20", "+")).Append("=").Append(System.Uri.EscapeDataString(ConvertToString(query[i + 1], System.Globalization.CultureInfo.InvariantCulture))).Append("&");
                }
            }
            urlBuilder.Length--;
            return urlBuilder.ToString();
        }

        private System.Net.Http.HttpContent JsonContent(object body)
        {
            var content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value));
            content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
            return content;
        }

        /// <summary>
        /// Sends one request. An operation without a result uses object as T and returns on 200 or 204; a
        /// FileResponse keeps the response open for its stream.
        /// </summary>
        private async System.Threading.Tasks.Task<T> SendAsync<T>(string method, string url, System.Net.Http.HttpContent content, System.Threading.CancellationToken cancellationToken)
        {
            var client = _httpClient;
            using (var request = new System.Net.Http.HttpRequestMessage())
            {
                request.Content = content;
                request.Method = new System.Net.Http.HttpMethod(method);
                request.RequestUri = new System.Uri(url, System.UriKind.RelativeOrAbsolute);

                var response = await client.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                var disposeResponse = true;
                try
                {
                    var headers = System.Linq.Enumerable.ToDictionary(response.Headers, h => h.Key, h => h.Value);
                    if (response.Content != null && response.Content.Headers != null)
                    {
                        foreach (var ch in response.Content.Headers)
                            headers[ch.Key] = ch.Value;
                    }

                    var status = (int)response.StatusCode;
                    if (typeof(T) == typeof(object) && (status == 200 || status == 204))
                    {
                        return default(T);
                    }
                    else
                    if (status == 200 && typeof(T) == typeof(FileResponse))
                    {
                        var responseStream = response.Content == null ? System.IO.Stream.Null : await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                        var fileResponse = new FileResponse(status, headers, responseStream, null, response);
                        disposeResponse = false;
                        return (T)(object)fileResponse;
                    }
                    else
                    if (status == 200)
                    {
                        var objectResponse = await ReadObjectResponseAsync<T>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (objectResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, objectResponse.Text, headers, null);
                        }
                        return objectResponse.Object;
                    }

                    string title;
                    switch (status)
                    {
                        case 403: title = "Forbidden"; break;
                        case 401: title = "Unauthorized"; break;
                        case 400: title = "Bad Request"; break;
                        case 404: title = "Not Found"; break;
                        case 501: title = "Not Implemented"; break;
                        case 500: title = "Internal Server Error"; break;
                        default:
                            var responseData = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, responseData, headers, null);
                    }
                    var errorResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                    if (errorResponse.Object == null)
                    {
                        throw new ApiException("Response was null which was not expected.", status, errorResponse.Text, headers, null);
                    }
                    throw new ApiException<RemoteServiceErrorResponse>(title, status, errorResponse.Text, headers, errorResponse.Object, null);
                }
                finally
                {
                    if (disposeResponse)
                        response.Dispose();
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class FileParameter
    {
        public FileParameter(System.IO.Stream data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public System.IO.Stream Data { get; private set; }

        public string FileName { get; private set; }

        public string ContentType { get; private set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class FileResponse : System.IDisposable
    {
        private System.IDisposable _client;
        private System.IDisposable _response;

        public int StatusCode { get; private set; }

        public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> Headers { get; private set; }

        public System.IO.Stream Stream { get; private set; }

        public FileResponse(int statusCode, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.IO.Stream stream, System.IDisposable client, System.IDisposable response)
        {
            StatusCode = statusCode;
            Headers = headers;
            Stream = stream;
            _client = client;
            _response = response;
        }

        public void Dispose()
        {
            Stream.Dispose();
            if (_response != null)
                _response.Dispose();
            if (_client != null)
                _client.Dispose();
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class ApiException : System.Exception
    {
        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> Headers { get; private set; }

        public ApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + ((response == null) ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class ApiException<TResult> : ApiException
    {
        public TResult Result { get; private set; }

        public ApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, TResult result, System.Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }
    }

    #pragma warning restore 1591
}
