/*
 * Identifiers for PDF input values, from logo and customer details through inspection dates to
 * signature and engineer name.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums
{
    public enum PdfInputs
    {
        Logo,
        Customer,
        Address,
        ZipcodeAndCity,
        Brand,
        ProductionYear,
        ArticleNumber,
        SerialNumber,
        Description,
        Notes,
        CustomerReference,
        Location,
        InspectionType,
        InspectionRevision,
        InspectionDate,
        NextInspectionDate,
        Signature,
        EngineerName
    }
}
