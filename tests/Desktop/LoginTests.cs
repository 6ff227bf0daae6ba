/*
 * Drives the online login against the SSOPortal and WebApiStandIn servers. SSOservice gets the
 * redirect to the sign-in page, SignIn posts the credentials and returns the page text, and
 * UserService turns that text into a user and stores it. The default user is logged in first, and
 * after two logins of the same account the database holds that account once, next to the default
 * user. Other tests cover the null result without a redirect, a parse that throws on a short
 * attribute, and the offline login falling back to user 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AngleSharp.Html.Parser;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Stubs;
using SSOPortalStandIn;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// The online login as LoginViewModel runs it (SSOservice, the page the browser shows, HandleLogin's
    /// steps through UserService) against the portal and web API stand-ins, and the offline login.
    /// </summary>
    [Collection(TestDataFolder.Collection)]
    public class LoginTests
    {
        [Fact]
        public async Task OnlineLoginStoresTheUserAndARestartReadsItBack()
        {
            using (var folder = new TestDataFolder())
            using (var portal = new SSOPortal("sso-users.json"))
            using (var webApi = new WebApiStandIn("webapi-data.json"))
            {
                webApi.Start();
                AppSettings.ApiBaseAddress = webApi.BaseUrl;
                AppSettings.SSOPortalAddress = portal.BaseUrl;
                AppSettings.SSOProviderUrl = portal.ProviderUrl;
                var sessionData = new SessionData();
                var settingsService = new SettingsService(new DatabaseHelper());
                using (var apiService = new ApiService(sessionData))
                {
                    var userService = new UserService(new DatabaseHelper(), settingsService, sessionData, apiService);
                    sessionData.GlobalSettings = settingsService.GetGlobalSettings();
                    // The default user is logged in first; its row is the second of the two users
                    // counted below.
                    userService.LoginDefaultUser();

                    var before = DateTime.UtcNow;
                    for (var login = 0; login < 2; login++)
                    {
                        // The second login's redirect is relative to the portal's address.
                        portal.RelativeRedirect = login == 1;
                        var redirect = await new SSOservice().LoginToSyncForce();
                        Assert.StartsWith(portal.ProviderUrl + "?session=", redirect?.AbsoluteUri);
                        var page = await SignIn(redirect, "engineer", "engineer");
                        // SetLoginDate takes the page text, and its result is parsed by
                        // GetUserInfoFromAttributes into the user that LoginUser saves.
                        var user = userService.GetUserInfoFromAttributes(userService.SetLoginDate(page));
                        Assert.True(await userService.LoginUser(user));
                    }

                    var id = settingsService.GetGlobalSettings().LastLoggedInUserId;
                    var stored = userService.GetUserIncludingSettings(id);
                    using (var context = new SDTContext())
                    {
                        // Two rows, the default user and the engineer, so the second login updated
                        // the first login's row instead of adding one.
                        Assert.Equal(2, context.Users.Count());
                        // The stored Token must not contain the text engineer, used here as both
                        // username and password.
                        Assert.DoesNotContain("engineer", context.Users.Find(id).Token);
                    }
                    Assert.Equal("engineer", stored.Username);
                    Assert.Equal("serviceengineer", stored.Role);
                    Assert.Equal("P-10042", stored.PartyId);
                    Assert.Equal("ENG-204", stored.EngineerRelation);
                    Assert.InRange(stored.LastLoginDate, before, DateTime.UtcNow);
                    Assert.Equal("Zwolle", stored.CompanyCity);
                    // The company logo is kept under users/<id> in the data folder, and both it
                    // and the signature file must exist on disk.
                    Assert.Equal(Path.Combine(folder.Root, "users", id.ToString(), "companylogo.png"), stored.CompanyLogoPath);
                    Assert.True(File.Exists(stored.CompanyLogoPath));
                    Assert.True(File.Exists(stored.SignaturePath));
                }
            }
        }

        [Fact]
        public async Task LoginToSyncForceGivesNullWithoutARedirect()
        {
            using (var webApi = new WebApiStandIn("webapi-data.json"))
            {
                webApi.Start();
                AppSettings.SSOPortalAddress = webApi.BaseUrl;
                // The web API server answers at the SSO address without a redirect, and
                // LoginToSyncForce returns null for that.
                Assert.Null(await new SSOservice().LoginToSyncForce());
            }
        }

        [Fact]
        public void AnAttributeShorterThanItsPrefixAbortsTheParse()
        {
            // All dependencies are null, since parsing attributes uses none of them.
            var userService = new UserService(null, null, null, null);
            // The attribute x is shorter than the prefix the parser strips, so the parse throws
            // ArgumentOutOfRangeException instead of returning a user.
            Assert.Throws<ArgumentOutOfRangeException>(() => userService.GetUserInfoFromAttributes("x|((RoleName=>dealer|"));
        }

        [Fact]
        public void OfflineLoginMakesTheDefaultUserTheLastLoggedIn()
        {
            using (new TestDataFolder())
            {
                var sessionData = new SessionData();
                var settingsService = new SettingsService(new DatabaseHelper());
                var globalSettings = settingsService.GetGlobalSettings();
                // Makes another user the last one logged in, so the reset to user 1 below is
                // visible.
                globalSettings.LastLoggedInUserId = 2;
                sessionData.GlobalSettings = settingsService.SaveGlobalSettings(globalSettings);

                // No ApiService is given, so the offline login runs without the web API.
                new UserService(new DatabaseHelper(), settingsService, sessionData, null).LoginDefaultUser();

                Assert.Equal(1, settingsService.GetGlobalSettings().LastLoggedInUserId);
                Assert.Equal(1, sessionData.User.Id);
                Assert.True(sessionData.IsDefaultUserLoggedIn);
            }
        }

        /// <summary>
        /// What the login page's browser does at the address the portal redirected to: signs in and
        /// gives the text of the page shown.
        /// </summary>
        private static async Task<string> SignIn(Uri signInPage, string username, string password)
        {
            using (var client = new HttpClient())
            {
                // The query must be a single session parameter: the value is taken after the first
                // '=', and any later '=' would cut it short.
                var session = signInPage.Query.Split('=')[1];
                var page = await client.PostAsync(signInPage, new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "session", session }, { "username", username }, { "password", password }
                }));
                // The body's text content, not its HTML, is what SetLoginDate is given.
                return new HtmlParser().ParseDocument(await page.Content.ReadAsStringAsync()).Body.TextContent;
            }
        }
    }
}
