namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    public partial class ApiClient
    {
        #pragma warning disable 1591

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task CreateToolCheckAsync(CreateUpdateToolCheckDto body, System.Threading.CancellationToken cancellationToken)
        {
            var urlBuilder = new System.Text.StringBuilder();
            // The trailing slash of BaseUrl is trimmed so that joining it with a path that starts
            // with '/' never gives a double slash. For example, "base/" plus "/api/app/tool-check"
            // gives "base/api/app/tool-check". A null BaseUrl leaves just the path.
            urlBuilder.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/app/tool-check");
            var client = _httpClient;
            using (var request = new System.Net.Http.HttpRequestMessage())
            {
                // The body is serialized with the same lazily created settings used for reading
                // responses. A null body is sent as the JSON literal null.
                var content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value));
                    // The payload is ordinary JSON of the dto; only the media type header differs
                    // from a plain JSON request.
                    content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
                    request.Content = content;
                request.Method = new System.Net.Http.HttpMethod("POST");

                var url = urlBuilder.ToString();
                // RelativeOrAbsolute accepts a relative url when BaseUrl is empty or null.
                // HttpClient then resolves it against its own BaseAddress.
                request.RequestUri = new System.Uri(url, System.UriKind.RelativeOrAbsolute);

                // ResponseHeadersRead returns as soon as the headers arrive, so the body is still
                // unread here. Every read of it must happen inside this using block, before the
                // response is disposed.
                using (var response = await client.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    // Content headers are merged over the response headers, so a key present in
                    // both ends up with the content header's values.
                    var headers = System.Linq.Enumerable.ToDictionary(response.Headers, h => h.Key, h => h.Value);
                    if (response.Content != null && response.Content.Headers != null)
                    {
                        foreach (var ch in response.Content.Headers)
                            headers[ch.Key] = ch.Value;
                    }

                    var status = (int)response.StatusCode;
                    // Both 200 and 204 count as success, and the body is never read for either.
                    if (status == 200 || status == 204)
                    {
                        return;
                    }
                    else
                    if (status == 403)
                    {
                        // Error bodies are parsed as RemoteServiceErrorResponse. A body that is
                        // not valid JSON makes ReadObjectResponseAsync throw an ApiException with
                        // the JsonException as inner exception. A body that parses to null falls
                        // back to a plain ApiException carrying the raw text instead of the typed
                        // one.
                        var forbiddenResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (forbiddenResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, forbiddenResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Forbidden", status, forbiddenResponse.Text, headers, forbiddenResponse.Object, null);
                    }
                    else
                    if (status == 401)
                    {
                        var unauthorizedResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (unauthorizedResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, unauthorizedResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Unauthorized", status, unauthorizedResponse.Text, headers, unauthorizedResponse.Object, null);
                    }
                    else
                    if (status == 400)
                    {
                        var badRequestResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (badRequestResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, badRequestResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Bad Request", status, badRequestResponse.Text, headers, badRequestResponse.Object, null);
                    }
                    else
                    if (status == 404)
                    {
                        var notFoundResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (notFoundResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, notFoundResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Not Found", status, notFoundResponse.Text, headers, notFoundResponse.Object, null);
                    }
                    else
                    if (status == 501)
                    {
                        var notImplementedResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (notImplementedResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, notImplementedResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Internal Server Error", status, notImplementedResponse.Text, headers, notImplementedResponse.Object, null);
                    }
                    else
                    if (status == 500)
                    {
                        var serverErrorResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (serverErrorResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, serverErrorResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Internal Server Error", status, serverErrorResponse.Text, headers, serverErrorResponse.Object, null);
                    }
                    else
                    {
                        // For any other status, the raw body is kept in ApiException.Response. The
                        // exception message shows only its first 512 characters.
                        var responseData = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, responseData, headers, null);
                    }
                }
            }
        }

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<FirmwareDto> CreateByFileAsync(string targetFileName, string groupListId, FileParameter file, System.Nullable<FirmwareType> firmwareType, System.Threading.CancellationToken cancellationToken)
        {
            var urlBuilder = new System.Text.StringBuilder();
            // Each query parameter is appended only when it is not null, so an omitted argument
            // sends no key at all rather than an empty value.
            urlBuilder.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/app/firmware?");
            if (targetFileName != null)
            {
                // Values are formatted with the invariant culture, so numbers and dates do not
                // depend on the machine's regional settings. Names have "%20" turned into "+",
                // while values keep "%20".
                urlBuilder.Append(System.Uri.EscapeDataString("TargetFileName").Replace("%20", "+")).Append("=").Append(System.Uri.EscapeDataString(ConvertToString(targetFileName, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
            }
            if (groupListId != null)
            {
                urlBuilder.Append(System.Uri.EscapeDataString("GroupListId").Replace("%20", "+")).Append("=").Append(System.Uri.EscapeDataString(ConvertToString(groupListId, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
            }
            if (firmwareType != null)
            {
                // ConvertToString formats an enum with Convert.ToString, so the enum member name
                // is sent, not its numeric value.
                urlBuilder.Append(System.Uri.EscapeDataString("FirmwareType").Replace("%20", "+")).Append("=").Append(System.Uri.EscapeDataString(ConvertToString(firmwareType, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
            }
            if (file != null)
            {
                urlBuilder.Append(System.Uri.EscapeDataString("File?").Replace("%20", "+")).Append("=").Append(System.Uri.EscapeDataString(file.FileName != null ? file.FileName.ToString() : "")).Append("&");
            }
            // Drops the last character, which is the trailing '&' after the final parameter, or
            // the '?' itself when every parameter was null. For example,
            // "/api/app/firmware?GroupListId=7&" becomes "/api/app/firmware?GroupListId=7".
            urlBuilder.Length--;

            var client = _httpClient;
            using (var request = new System.Net.Http.HttpRequestMessage())
            {
                // The multipart body holds at most the one file part. With no file it is sent as
                // an empty multipart form.
                var content = new System.Net.Http.MultipartFormDataContent();
                    if (file != null)
                    {
                        // The stream is wrapped, not copied, and is read while the request is
                        // sent. Disposing the request at the end of the using block also disposes
                        // this content and file.Data, so the caller's stream cannot be reused
                        // after the call.
                        var fileContent = new System.Net.Http.StreamContent(file.Data);
                        // Without a content type, the part carries no Content-Type header of its
                        // own.
                        if (!string.IsNullOrEmpty(file.ContentType))
                            fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.ContentType);

                        // The form part is always named "file". When the caller gives no file
                        // name, "file" is also used as the file name.
                        content.Add(fileContent, "file", string.IsNullOrEmpty(file.FileName) ? "file" : file.FileName);
                    }
                    request.Content = content;
                request.Method = new System.Net.Http.HttpMethod("POST");
                // The response is still parsed as JSON by ReadObjectResponseAsync, whatever the
                // Accept header says.
                request.Headers.TryAddWithoutValidation("Accept", "text/plain");

                var url = urlBuilder.ToString();
                request.RequestUri = new System.Uri(url, System.UriKind.RelativeOrAbsolute);

                using (var response = await client.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    var headers = System.Linq.Enumerable.ToDictionary(response.Headers, h => h.Key, h => h.Value);
                    if (response.Content != null && response.Content.Headers != null)
                    {
                        foreach (var ch in response.Content.Headers)
                            headers[ch.Key] = ch.Value;
                    }

                    var status = (int)response.StatusCode;
                    if (status == 200)
                    {
                        var objectResponse = await ReadObjectResponseAsync<FirmwareDto>(response, headers, cancellationToken).ConfigureAwait(false);
                        // A 200 whose body parses to null, such as "null" or an empty body, is
                        // treated as an error rather than returned.
                        if (objectResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, objectResponse.Text, headers, null);
                        }
                        return objectResponse.Object;
                    }
                    else
                    if (status == 403)
                    {
                        var forbiddenResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (forbiddenResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, forbiddenResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Forbidden", status, forbiddenResponse.Text, headers, forbiddenResponse.Object, null);
                    }
                    else
                    if (status == 401)
                    {
                        var unauthorizedResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (unauthorizedResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, unauthorizedResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Unauthorized", status, unauthorizedResponse.Text, headers, unauthorizedResponse.Object, null);
                    }
                    else
                    if (status == 400)
                    {
                        var badRequestResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (badRequestResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, badRequestResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Bad Request", status, badRequestResponse.Text, headers, badRequestResponse.Object, null);
                    }
                    else
                    if (status == 404)
                    {
                        var notFoundResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (notFoundResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, notFoundResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Not Found", status, notFoundResponse.Text, headers, notFoundResponse.Object, null);
                    }
                    else
                    if (status == 501)
                    {
                        var notImplementedResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (notImplementedResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, notImplementedResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Not Implemented", status, notImplementedResponse.Text, headers, notImplementedResponse.Object, null);
                    }
                    else
                    if (status == 500)
                    {
                        var serverErrorResponse = await ReadObjectResponseAsync<RemoteServiceErrorResponse>(response, headers, cancellationToken).ConfigureAwait(false);
                        if (serverErrorResponse.Object == null)
                        {
                            throw new ApiException("Response was null which was not expected.", status, serverErrorResponse.Text, headers, null);
                        }
                        else
                            throw new ApiException<RemoteServiceErrorResponse>("Internal Server Error", status, serverErrorResponse.Text, headers, serverErrorResponse.Object, null);
                    }
                    else
                    {
                        var responseData = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, responseData, headers, null);
                    }
                }
            }
        }

        #pragma warning restore 1591
    }
}
