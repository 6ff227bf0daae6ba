/*
 * Signs in to a web portal by scraping the login page's hidden state fields, adding fixed login
 * fields and posting them back, then returns the redirect target. LoginToSyncForce drives this
 * path: a GET, then ConvertToHtmlDocument parses the body, and GetFormEssentialFields pulls three
 * input values through GetTags and GetInputElementValue. Three constant pairs are then appended,
 * ToMultipartFormDataContent builds the body, and the form is POSTed on the same client. Only a
 * 302 Found answer yields a Uri; any other status yields null.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class SSOservice
    {
        public async Task<Uri> LoginToSyncForce()
        {
            // Redirects are not followed, so the POST's 302 shows up as the status code instead of
            // being replaced by the final page's status. Without this, the method would always
            // fall through to null. One client serves both requests, so cookies the handler stores
            // from the GET go out with the POST.
            using (var handler = new HttpClientHandler { AllowAutoRedirect = false })
            using (var client = new HttpClient(handler))
            {
                // Load first page to extract data we need to login
                var firstResponse = await client.GetAsync(Constants.SyncforceUri);
                // The first response's status is not checked; whatever body arrives is parsed, and
                // missing fields become empty strings.
                var htmlDocument = await ConvertToHtmlDocument(firstResponse.Content);
                var essentialFormFields = GetFormEssentialFields(htmlDocument);

                // add extra fields required to login
                essentialFormFields.Add(new KeyValuePair<string, string>(Keys.AttributeCode, Constants.AttributeCode));
                essentialFormFields.Add(new KeyValuePair<string, string>(Keys.ProviderUrl, Constants.ProviderUrl));
                essentialFormFields.Add(new KeyValuePair<string, string>(Keys.LoginButton, Constants.LoginButton));

                // convert to correct format suitable for sending as POST form data
                var formData = ToMultipartFormDataContent(essentialFormFields);

                var secondPage = await client.PostAsync(Constants.SyncforceUri, formData);
                // Only 302 Found counts as success. Other redirect codes, or a 200 page, lead to
                // the null return below.
                if (secondPage.StatusCode == HttpStatusCode.Found)
                {
                    var location = secondPage.Headers.Location;
                    // A relative Location is taken from the address the form was posted to.
                    if (!location.IsAbsoluteUri)
                        location = new Uri(secondPage.RequestMessage.RequestUri, location);
                    var scheme = location.Scheme;
                    var host = location.DnsSafeHost;
                    var url = scheme + "://" + host + location.OriginalString;
                    return new Uri(location.OriginalString);
                }
                // Callers must handle null as "no redirect received".
                return null;
            }
        }

        /// <summary>
        /// Always returns exactly three pairs, in the order view state, event validation,
        /// generator. A field missing from the page is still sent, with an empty value, rather than
        /// being left out.
        /// </summary>
        public IList<KeyValuePair<string, string>> GetFormEssentialFields(IHtmlDocument document)
        {
            // The query is deferred, so each of the three lookups below walks the whole element
            // list again.
            var inputs = GetTags(document.All, Tags.Input);

            var essentialFormFields = new List<KeyValuePair<string, string>>();

            string viewState = GetInputElementValue(inputs, Keys.ViewState);
            essentialFormFields.Add(new KeyValuePair<string, string>(Keys.ViewState, viewState));

            string eventValidation = GetInputElementValue(inputs, Keys.EventValidation);
            essentialFormFields.Add(new KeyValuePair<string, string>(Keys.EventValidation, eventValidation));

            string viewStateGenerator = GetInputElementValue(inputs, Keys.ViewStateGenerator);
            essentialFormFields.Add(new KeyValuePair<string, string>(Keys.ViewStateGenerator, viewStateGenerator));

            return essentialFormFields;
        }

        /// <summary>
        /// The AngleSharp parser builds a document even from malformed markup, so parsing an
        /// unexpected page still succeeds.
        /// </summary>
        public async Task<IHtmlDocument> ConvertToHtmlDocument(HttpContent content)
        {
            var parser = new HtmlParser();
            var html = await content.ReadAsStreamAsync();
            return parser.ParseDocument(html);
        }

        public string GetInputElementValue(IEnumerable<IElement> inputs, string inputElementName)
        {
            // Only the first matching input counts; the value match is exact and case-sensitive. The
            // parser keeps attribute names in lower case, which GetAttribute looks up.
            var inputElement = inputs.Where(i => i.GetAttribute("Name") == inputElementName).FirstOrDefault() as IHtmlInputElement;

            // Covers both no match and a match that is not an input element.
            if (inputElement == null)
                return string.Empty;

            // DefaultValue reflects the value attribute as written in the markup, which is what
            // the hidden fields carry.
            return inputElement.DefaultValue;
        }

        private IEnumerable<IElement> GetTags(IEnumerable<IElement> root, string tag)
        {
            // The parser gives HTML elements lower-case local names, so "input" matches however
            // the markup spells the tag.
            return root.Where(e => e.LocalName == tag);
        }

        /// <summary>
        /// Each pair becomes one string part named by its key, in list order. Duplicate keys would
        /// produce duplicate parts, and empty values are sent as empty parts.
        /// </summary>
        public MultipartFormDataContent ToMultipartFormDataContent(IList<KeyValuePair<string, string>> fields)
        {
            var formData = new MultipartFormDataContent();
            foreach (var pair in fields)
                formData.Add(new StringContent(pair.Value), pair.Key);

            return formData;
        }
        private class Constants
        {
            // The portal's addresses are the program's settings (AppSettings).
            public static string SyncforceUri => AppSettings.SSOPortalAddress;
            public const string AttributeCode = "DorroNo.Branelia";
            public static string ProviderUrl => AppSettings.SSOProviderUrl;
            public const string LoginButton = "Login";
        }

        /// <summary>
        /// These are the form field names the portal's login form posts. The three
        /// double-underscore names are read from the page, and the rest are added with fixed
        /// values.
        /// </summary>
        private class Keys
        {
            public const string ViewState = "__VIEWSTATE";
            public const string EventValidation = "__EVENTVALIDATION";
            public const string ViewStateGenerator = "__VIEWSTATEGENERATOR";
            public const string AttributeCode = "txtAttributeCode";
            public const string ProviderUrl = "txtProviderUrl";
            public const string LoginButton = "btnLogin";
        }

        private class Tags
        {
            public const string Input = "input";
            public const string Form = "form";
        }
    }

}
