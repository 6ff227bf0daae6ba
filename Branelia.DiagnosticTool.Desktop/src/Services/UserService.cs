/*
 * Manages local user records: it loads users with their settings from SDTContext, stores the login
 * token encrypted, and rebuilds role, party and login-date fields by decrypting that token and
 * parsing its '|'-separated attribute segments. LoginUser is the main path. It merges an
 * API-supplied user into the stored one or creates a new one, and saves it. It then fetches
 * company details and downloads the logo and signature images into a per-user folder before saving
 * again. It finishes by making that user the session user and persisting the last-logged-in id,
 * the same final step LoginDefaultUser takes for the configured default user.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Helpers;
using Branelia.DiagnosticTool.Essentials;
using Serilog;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    /// <summary>
    /// Each database call opens and disposes its own SDTContext instead of sharing one across
    /// methods.
    /// </summary>
    public class UserService
    {
        /// <summary>
        /// Navigation path passed to Include so Settings load in the same query; LoginUser later
        /// reads Language and UnitType from the session user's Settings.
        /// </summary>
        private const string IncludeSettings = "Settings";
        private readonly DatabaseHelper databaseHelper;

        private readonly SettingsService settingsService;

        private readonly SessionData sessionData;

        private readonly ApiService apiService;

        public UserService(
            DatabaseHelper databaseHelper,
            SettingsService settingsService,
            SessionData sessionData,
            ApiService apiService)
        {
            this.databaseHelper = databaseHelper;
            this.settingsService = settingsService;
            this.sessionData = sessionData;
            this.apiService = apiService;
        }

        public User GetUserIncludingSettings(int id)
        {
            using (var ctx = new SDTContext())
            {
                // Returns null when no user has this id; LoadUserTokenInfo does nothing for null,
                // so null passes through to the caller.
                User savedUser = ctx.Users.Include(IncludeSettings).FirstOrDefault(user => user.Id == id);
                LoadUserTokenInfo(savedUser);

                return savedUser;
            }
        }

        public User GetUserByUsername(string username)
        {
            using (var ctx = new SDTContext())
            {
                User savedUser = ctx.Users.Include(IncludeSettings).FirstOrDefault(user => user.Username == username);
                LoadUserTokenInfo(savedUser);

                return savedUser;
            }
        }

        /// <summary>
        /// Copies the four fields that come only from the token onto a loaded user, leaving all
        /// other stored fields as they are. It does nothing for a null user, a null token, or a
        /// token that fails the pattern check.
        /// </summary>
        private void LoadUserTokenInfo(User user)
        {
            if (user != null)
            {
                if (user.Token != null)
                {
                    // Requires at least five '|' characters on one line of the stored token before
                    // decrypting; otherwise the four fields keep their stored values.
                    Regex rx2 = new Regex(@".*\|.*\|.*\|.*\|.*\|.*");
                    if (rx2.Match(user.Token).Success)
                    {
                        // The stored token is the encrypted form written by LoginUser, so it is
                        // decrypted before parsing; the parsed User only carries the four copied
                        // fields.
                        var UserTokenInfo = StringCipher.Decrypt(user.Token);
                        User fullUser = GetUserInfoFromAttributes(UserTokenInfo);
                        user.Role = fullUser.Role;
                        user.PartyId = fullUser.PartyId;
                        user.EngineerRelation = fullUser.EngineerRelation;
                        user.LastLoginDate = fullUser.LastLoginDate;
                    }
                }
            }
        }

        /// <summary>
        /// LoginUser keeps the returned instance for a new user, so whatever Id it carries names
        /// the per-user file folder.
        /// </summary>
        public User Save(User user)
        {
            using (var ctx = new SDTContext())
            {
                return databaseHelper.Save(user, ctx);
            }
        }

        public User SaveUserWithToken(User user)
        {
            using (var ctx = new SDTContext())
            {
                return databaseHelper.Save(user, ctx);
            }
        }

        /// <summary>
        /// Returns false only for a null argument; any exception is logged and rethrown, so callers
        /// still see the failure.
        /// </summary>
        public async Task<bool> LoginUser(User apiUser)
        {
            try
            {
                if (apiUser != null)
                {
                    User user = GetUserByUsername(apiUser.Username);
                    if (user != null)
                    {
                        // The incoming token is stored encrypted; Role and LastLoginDate are not
                        // copied here but can be recovered from the token when the user is next
                        // loaded.
                        user.Token = StringCipher.Encrypt(apiUser.Token);
                        user.Name = apiUser.Name;
                        user.EngineerRelation = apiUser.EngineerRelation;
                        user.PartyId = apiUser.PartyId;
                        user.CompanyName = apiUser.CompanyName;
                        // Saved before SetUserInformationAndFiles, which saves again after adding
                        // company details and file paths.
                        Save(user);
                        await SetUserInformationAndFiles(user);
                    }
                    else
                    {
                        apiUser.Token = StringCipher.Encrypt(apiUser.Token);
                        // A new user inherits language and unit type from the current session
                        // user, so a session user with loaded Settings must already be set.
                        apiUser.Settings = new Settings() {Language = sessionData.User.Settings.Language, UnitType = sessionData.User.Settings.UnitType };
                        User newUser = Save(apiUser);
                        user = newUser;

                        await SetUserInformationAndFiles(newUser);
                    }

                    // Reached only after saving and downloads succeed, so a failure above leaves
                    // the previous session user and last-logged-in id in place.
                    sessionData.User = user;
                    sessionData.GlobalSettings.LastLoggedInUserId = user.Id;
                    settingsService.SaveGlobalSettings(sessionData.GlobalSettings);

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Unable to login the user");
                throw;
            }
        }

        /// <summary>
        /// Company address, city and zip code always come from the API. Each image is downloaded
        /// only when its URL is non-blank and the download returns a stream; otherwise the previous
        /// path stays. The final save persists the paths and company fields.
        /// </summary>
        private async Task SetUserInformationAndFiles(User user)
        {
            var userInformation = await apiService.GetUserInformationAsync(user);
            user.CompanyAddress = userInformation.CompanyAddress;
            user.CompanyCity = userInformation.CompanyCity;
            user.CompanyZipcode = userInformation.CompanyZipcode;

            if (!string.IsNullOrWhiteSpace(userInformation.LogoUrl))
            {
                var companyLogo = await apiService.DownloadImage(userInformation.LogoUrl);
                if (companyLogo != null)
                {
                    user.CompanyLogoPath = await SaveUserFileAsync(user, companyLogo, "companylogo.png");
                }
            }

            if (!string.IsNullOrWhiteSpace(userInformation.SignatureUrl))
            {
                var signature = await apiService.DownloadImage(userInformation.SignatureUrl);
                if (signature != null)
                {
                    user.SignaturePath = await SaveUserFileAsync(user, signature, "signature.png");
                }
            }

            Save(user);
        }

        private async Task<string> SaveUserFileAsync(User user, Stream fileStream, string filename)
        {
            var filepath = GenerateFilePathAndName(user, filename);
            // File.Create overwrites an existing file, so each login replaces the previous image
            // with the same fixed name.
            using (var file = File.Create(filepath))
            {
                await fileStream.CopyToAsync(file);
            }

            return filepath;
        }

        private string GenerateFilePathAndName(User user, string fileName)
        {
            // Example: a user with Id 7 gets a folder named "7" under the "users" root, holding
            // e.g. signature.png; CreateDirectory does nothing when the folder exists.
            var userPath = Path.Combine(LocalDataProvider.GetRoot("users"), user.Id.ToString());
            Directory.CreateDirectory(userPath);
            return Path.Combine(userPath, fileName);
        }

        public void LoginDefaultUser()
        {
            // If no user has the default id, the session user becomes null.
            sessionData.User = GetUserIncludingSettings(sessionData.DefaultUserId);
            sessionData.GlobalSettings.LastLoggedInUserId = sessionData.DefaultUserId;
            settingsService.SaveGlobalSettings(sessionData.GlobalSettings);
        }

        public string SetLoginDate(string token)
        {
            // Appends the current UTC time as an extra "|" segment in the attribute form the parser
            // reads, e.g. "abc" becomes "abc|((LoginDate=>" followed by the time, written
            // culture-independent so a later start in another language reads it back.
            return token + "|((LoginDate=>" + DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each '|' segment is matched by the marker it contains, tested in the order below, and
        /// the first match wins. The value is taken by dropping a fixed number of leading
        /// characters. Segments with no known marker are ignored, and fields whose segment is
        /// absent keep their defaults.
        /// </summary>
        public User GetUserInfoFromAttributes(string token)
        {
            // Username|Role|Name|Company|EngineerRelation|PartyId|LastLoginDate
            User user = new User();
            user.Token = token;
            string[] items = token.Split(new string[] { "|" }, StringSplitOptions.None);
            foreach (string item in items)
            {
                if (item.Contains("((Username=>"))
                {
                    // A segment shorter than the removed count makes Remove throw
                    // ArgumentOutOfRangeException; \p{Cs} then strips surrogate code units from
                    // what remains.
                    string username = item.Remove(0, 35);
                    var r = new Regex(@"\p{Cs}");
                    user.Username = r.Replace(username, "");
                }
                else if (item.Contains("((RoleName=>"))
                {
                    // The cleaned value goes through GetDiagnosticToolUserRole, so an unrecognised
                    // role name yields an empty Role.
                    string rolename = item.Remove(0, 50);
                    var r = new Regex(@"\p{Cs}");
                    string cleanresult = r.Replace(rolename, "");
                    user.Role = GetDiagnosticToolUserRole(cleanresult);
                }
                else if (item.Contains("((Person_Name=>"))
                {
                    string name = item.Remove(0, 32);
                    user.Name = name;
                }
                else if (item.Contains("((Organisation_Name=>"))
                {
                    string organisationname = item.Remove(0, 34);
                    user.CompanyName = organisationname;
                }
                else if (item.Contains("((ENGINEER_RELATION_CODE=>"))
                {
                    string ENGINEER_RELATION_CODE = item.Remove(0, 53);
                    user.EngineerRelation = ENGINEER_RELATION_CODE;
                }
                else if (item.Contains("((PARTY_RELATION_ID=>"))
                {
                    string PARTY_RELATION_ID = item.Remove(0, 50);
                    user.PartyId = PARTY_RELATION_ID;
                }
                else if (item.Contains("((LoginDate=>"))
                {
                    // 13 is the length of the "((LoginDate=>" marker that SetLoginDate writes,
                    // leaving only the timestamp. RoundtripKind keeps its UTC kind, and an
                    // unparsable value becomes DateTime.MinValue.
                    string LoginDate = item.Remove(0, 13);
                    if (DateTime.TryParse(LoginDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime loginDate))
                    {
                        user.LastLoginDate = loginDate;
                    }
                    else
                    {
                        user.LastLoginDate = DateTime.MinValue;
                    }
                }
            }
            return user;
        }

        /// <summary>
        /// Matches lowercased role names to UserType names, several names sharing one type. For
        /// example, "ServiceCenter" becomes "servicecenter" and returns "serviceengineer", while
        /// any unlisted name returns an empty string.
        /// </summary>
        private string GetDiagnosticToolUserRole(string role)
        {
            switch (role.ToLower())
            {
                case "personalrelationenduser":
                case "enduser":
                    return UserType.enduser.ToString();

                case "dealer":
                case "personaldistribution":
                    return UserType.dealer.ToString();

                case "serviceengineer":
                case "braneliatechnicalengineerlevel1":
                case "braneliatechnicalengineerlevel2":
                case "braneliatechnicalengineerlevel3":
                case "personalrelationbranch":
                case "personalrelationrepairshop":
                case "personalrelationconstructioncompany":
                case "personalrelationgovernment":
                case "personalresponsibleofficepersonal":
                case "othertechnicalengineer":
                    return UserType.serviceengineer.ToString();

                case "fabricationengineer":
                    return UserType.fabricationengineer.ToString();

                case "servicecenter":
                    return UserType.serviceengineer.ToString();

                default:
                    return string.Empty;
            }
        }
    }
}
