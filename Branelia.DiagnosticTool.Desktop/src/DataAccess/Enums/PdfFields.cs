/*
 * Identifiers for PDF fields, from customer and tool details through inspection type, dates and
 * pass or fail result to remarks and footer, numbered from 0 in declared order.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums
{
    public enum PdfFields
    {
        FieldCustomer,
        FieldAddress,
        FieldBrand,
        FieldProductionYear,
        FieldArticleNumber,
        FieldSerialNumber,
        FieldDescription,
        FieldNotes,
        FieldCustomerReference,
        FieldLocation,
        FieldInspectionType,
        FieldInspectionRevision,
        FieldInspectionDate,
        FieldNextInspectionDate,
        FieldPassedOrFailed,
        FieldInspectionVersionAndDate,
        FieldInspectedByAndFromCompany,
        FieldRemarks,
        FieldPassed,
        FieldFooter
    }
}
