// Stand-in for Microsoft.Reporting.WinForms.LocalReport (RDLC renderer, not served). It does not
// lay out the .rdlc: it writes the report's parameters and the rows of its data sources, one line
// each, into a PDF (PDFsharp). Outside Windows, where PDFsharp finds no Arial, the text falls back
// to the package's own failsafe font.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }
        public List<string> Values { get; }
    }

    public class LocalReport
    {
        // PDFsharp wants the same resolver instance each time it is set.
        private static readonly IFontResolver FallbackFontResolver = new FailsafeFontResolver();

        private readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        public string ReportPath { get; set; }
        public bool EnableExternalImages { get; set; }
        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();

        public void SetParameters(IEnumerable<ReportParameter> reportParameters)
        {
            foreach (var parameter in reportParameters)
            {
                parameters[parameter.Name] = parameter;
            }
        }

        /// <summary>Renders the report; only "PDF" is offered.</summary>
        public byte[] Render(string format)
        {
            if (format != "PDF")
            {
                throw new System.NotSupportedException(format);
            }
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            GlobalFontSettings.FallbackFontResolver = FallbackFontResolver;

            var lines = new List<string> { Path.GetFileNameWithoutExtension(ReportPath ?? string.Empty) };
            lines.AddRange(parameters.Values.Select(p => $"{p.Name}: {string.Join(", ", p.Values)}"));
            foreach (var source in DataSources)
            {
                lines.Add(source.Name);
                foreach (var row in (source.Value as IEnumerable ?? new object[0]).Cast<object>())
                {
                    lines.Add("  " + string.Join("; ", row.GetType().GetProperties().Select(p => $"{p.Name}={p.GetValue(row)}")));
                }
            }

            var document = new PdfDocument();
            var font = new XFont("Arial", 10);
            XGraphics graphics = null;
            double y = 0;
            foreach (var line in lines)
            {
                if (graphics == null || y > 800)
                {
                    graphics?.Dispose();
                    graphics = XGraphics.FromPdfPage(document.AddPage());
                    y = 40;
                }
                graphics.DrawString(line, font, XBrushes.Black, 40, y);
                y += 14;
            }
            graphics?.Dispose();

            using (var stream = new MemoryStream())
            {
                document.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
