namespace Branelia.DiagnosticTool.Desktop.DataAccess.Enums {
    /// <summary>
    /// Make sure its same values found in CRM API
    /// </summary>
    public enum UserType {
        /// <summary>
        /// Compared by name in User.HasClaim, so these names must keep their lowercase spelling.
        /// </summary>
        enduser,
        dealer,
        serviceengineer,
        fabricationengineer,
        researchanddevelopment,
        qualitydepartment
    }
}
