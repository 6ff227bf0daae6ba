/*
 * Renders a device inspection result into a PDF certificate through an RDLC local report and saves
 * it under the user's Documents folder. ExportToPdfAndSetResult builds a file name, loads the
 * report definition that sits next to the assembly, and fills it with two data sources, the
 * localized captions, and the device and company values. All of these must be set before Render.
 * The company fields, logo, signature and statement come from the user held in the injected
 * SessionData, and the captions come from the globalizer resources.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.HIP.Model;
using Microsoft.Reporting.WinForms;
using System;
using System.IO;
using System.Linq;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class PdfService
    {
        private readonly SessionData sessionData;

        private const string HIPFolder = "Branelia/HIP";
        private const string LogoFolder = "Branelia/Logo";
        private const string PdfPrefix = "PDF_";

        public PdfService(SessionData sessionData)
        {
            this.sessionData = sessionData;
        }

        /// <summary>
        /// Builds the certificate, stores the name and bytes on hipResult, and writes the file to
        /// Documents/Branelia/HIP. An existing file with the same name is overwritten.
        /// </summary>
        public string ExportToPdfAndSetResult(HIPResult hipResult)
        {
            var hipFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), HIPFolder);
            Directory.CreateDirectory(hipFolderPath);

            string filename;
            // A failed result gets a _FAILED suffix, so passed and failed certificates for the
            // same model and serial number go to different files.
            if (hipResult.Passed)
            {
                filename = PdfPrefix + hipResult.Model + "_" + hipResult.SerialNumber;
            }
            else
            {
                filename = PdfPrefix + hipResult.Model + "_" + hipResult.SerialNumber + "_FAILED";
            }

            // Spaces become underscores, then each invalid file name character is replaced by one
            // underscore. For model X 200 and serial A/1, a passed result yields PDF_X_200_A_1, to
            // which .pdf is added below.
            filename = filename.Replace(' ', '_');
            filename = string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
            var fullPath = Path.Combine(hipFolderPath, filename + ".pdf");

            // The report definition is read from a Reports folder beside the running assembly, not
            // from the working directory.
            var localReportLocation = Path.GetDirectoryName(typeof(PdfService).Assembly.Location);
            localReportLocation = Path.Combine(localReportLocation, "Reports", "HipResultReport.rdlc");

            // EnableExternalImages lets the report show the logo and signature, which are passed
            // as URIs rather than as embedded images.
            var report = new LocalReport { ReportPath = localReportLocation, EnableExternalImages = true };

            SetRdlcDataSource(report, hipResult);
            SetGlobalizationParameters(report, hipResult.Passed);
            SetRequiredPdfParameters(report, hipResult);

            byte[] bytes = report.Render("PDF");

            // PdfName holds the file's name with its .pdf extension but without a folder, while the
            // returned value is the full path, which the shell opens as a PDF.
            hipResult.PdfName = Path.GetFileName(fullPath);
            hipResult.Pdf = bytes;

            // The bytes and name are stored on hipResult before this write, so they stay set on
            // the result even if the write throws.
            using (var fs = new FileStream(fullPath, FileMode.Create))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }

            return fullPath;
        }

        /// <summary>
        /// Supplies the report's two datasets, whose names must match the dataset names in the
        /// report definition.
        /// </summary>
        private void SetRdlcDataSource(LocalReport report, HIPResult hipResult)
        {
            // Produces one summary row per SectionReference. A section passes only if all of its
            // inspections passed, so three inspections with one failure give a failed row.
            var sections = hipResult.Inspections.GroupBy((HIPInspectionResult x) => x.SectionReference).ToList();

            var result = sections
                .Select((group) => new HipResultForPdf()
                {
                    Section = group.Key,
                    Passed = group.All((HIPInspectionResult x) => x.Passed)
                })
                .ToList();

            var sectionsDataSource = new ReportDataSource()
            {
                Name = "HIPResultDataSet",
                Value = result
            };
            report.DataSources.Add(sectionsDataSource);

            // Only inspections whose remark is not empty or whitespace are listed in the remarks
            // dataset.
            var inspections = hipResult.Inspections.Where((HIPInspectionResult x) => !string.IsNullOrWhiteSpace(x.Remarks)).ToList();

            var remarksDataSource = new ReportDataSource()
            {
                Name = "Remarks",
                Value = inspections
            };
            report.DataSources.Add(remarksDataSource);
        }

        private void SetRequiredPdfParameters(LocalReport report, HIPResult hipResult)
        {
            // ArticleNumber becomes 79600 for article type R53 with 79601 or 79601-200, and any
            // other combination is printed unchanged. Dates print as day, full month name and
            // four-digit year, with the month name taken from the current culture. The city line
            // is the zip code and the city joined by a space.
            var parameters = new ReportParameter[]
            {
                new ReportParameter("CompanyLogo", LoadLogo(sessionData.User.CompanyLogoPath).AbsoluteUri),
                new ReportParameter("CompanyName", sessionData.User.CompanyName ?? string.Empty),
                new ReportParameter("CompanyAddress", sessionData.User.CompanyAddress ?? string.Empty),
                new ReportParameter("CompanyCityZipCode", $"{sessionData.User.CompanyZipcode} {sessionData.User.CompanyCity}"),
                new ReportParameter("RepairName", "-"),
                new ReportParameter("ArticleNumber", hipResult.ArticleType == "R53"
                                                    && (hipResult.ArticleNumber == "79601"
                                                        || hipResult.ArticleNumber == "79601-200") ? "79600" : hipResult.ArticleNumber),
                new ReportParameter("SerialNumber",  hipResult.SerialNumber ),
                new ReportParameter("Model",  hipResult.Model ),
                new ReportParameter("ArticleType", hipResult.ArticleType),
                new ReportParameter("Version", hipResult.Version),
                new ReportParameter("TestDate", hipResult.ValidateDate.ToString("d-MMMM-yyyy")),
                new ReportParameter("NextTestDate", hipResult.ExpirationDate.ToString("d-MMMM-yyyy")),
                new ReportParameter("CompanySignature", LoadLogo(sessionData.User.SignaturePath).AbsoluteUri),
                new ReportParameter("TechnicianName", hipResult.Engineer ?? string.Empty),
            };

            report.SetParameters(parameters);
        }

        /// <summary>
        /// Sets the report's caption texts. Each text is read under the key c_result_ plus the
        /// parameter name, and the result caption picks the passed or failed text.
        /// </summary>
        private void SetGlobalizationParameters(LocalReport report, bool passed)
        {
            // The c_statement text is used as a format string, with the user's name as {0} and the
            // company name as {1}. The tagline uses the company name as {0}.
            var parameters = new ReportParameter[]
            {
                new ReportParameter("c_name", GetTranslation("c_name")),
                new ReportParameter("c_company", GetTranslation("c_company")),                
                new ReportParameter("c_address", GetTranslation("c_address")),
                new ReportParameter("c_repairname", GetTranslation("c_repairname")),
                new ReportParameter("c_articlenumber", GetTranslation("c_articlenumber")),
                new ReportParameter("c_serialnumber", GetTranslation("c_serialnumber")),
                new ReportParameter("c_model", GetTranslation("c_model")),
                new ReportParameter("c_articleType", GetTranslation("c_articleType")),
                new ReportParameter("c_version", GetTranslation("c_version")),
                new ReportParameter("c_testdate", GetTranslation("c_testdate")),
                new ReportParameter("c_nexttestdate", GetTranslation("c_nexttestdate")),
                new ReportParameter("c_technicianname", GetTranslation("c_technicianname")),
                new ReportParameter("c_statement", string.Format(GetTranslation("c_statement"), sessionData.User.Name, sessionData.User.CompanyName)),
                new ReportParameter("c_result", passed ? GetTranslation("passed") : GetTranslation("failed")),
                new ReportParameter("c_company_tagline", string.Format(GetTranslation("c_company_tagline"), sessionData.User.CompanyName))
            };

            report.SetParameters(parameters);
        }

        /// <summary>
        /// Returns the file under Documents/Branelia/Logo only if it exists. Otherwise it returns
        /// the embedded default logo, which is also used for a missing signature.
        /// </summary>
        private Uri LoadLogo(string filename)
        {
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // The name is resolved relative to Documents/Branelia/Logo, but Path.Combine would
                // use it as it is if it were an absolute path.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LogoFolder, filename);
                if (File.Exists(path))
                {
                    return new Uri(path);
                }
            }

            return new Uri("resource://Branelia.DiagnosticTool.Desktop/branelia_logo.png");
        }

        private string GetTranslation(string key)
        {
            // Interpolating a missing resource yields an empty string, so captions for absent keys
            // render blank and the string.Format calls above still get a format string.
            return $"{ GlobalizedApplication.Instance.GetResource("c_result_" + key)}"
                            ?? string.Empty;
        }
    }
}
