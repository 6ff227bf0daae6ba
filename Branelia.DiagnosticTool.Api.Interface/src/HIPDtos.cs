namespace Branelia.DiagnosticTool.Api.Interface
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CentixHIPDto 
    {
        private string _engineer;
        private string _engineerUsername;
        private string _engineerRelation;
        private string _version;
        private string _model;
        private string _articleType;
        private string _articleNumber;
        private string _serialNumber;
        private string _revisionNumber;
        private bool _passed;
        private int _expirationAfterMonths;
        private System.DateTimeOffset _validateDate;
        private System.DateTimeOffset _expirationDate;
        private System.DateTimeOffset _savedDate;
        private string _pdfUrl;
        private string _pdfName;
        private int _id;
        
        public CentixHIPDto()
        {
        }
    
        [Newtonsoft.Json.JsonPropertyAttribute("engineer", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Engineer 
        {
            get { return _engineer; }
            set { _engineer = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("engineerUsername", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string EngineerUsername 
        {
            get { return _engineerUsername; }
            set { _engineerUsername = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("engineerRelation", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string EngineerRelation 
        {
            get { return _engineerRelation; }
            set { _engineerRelation = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("version", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Version 
        {
            get { return _version; }
            set { _version = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model 
        {
            get { return _model; }
            set { _model = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("articleType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleType 
        {
            get { return _articleType; }
            set { _articleType = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("articleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleNumber 
        {
            get { return _articleNumber; }
            set { _articleNumber = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("serialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SerialNumber 
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("revisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RevisionNumber 
        {
            get { return _revisionNumber; }
            set { _revisionNumber = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("passed", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Passed 
        {
            get { return _passed; }
            set { _passed = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("expirationAfterMonths", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ExpirationAfterMonths 
        {
            get { return _expirationAfterMonths; }
            set { _expirationAfterMonths = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("validateDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset ValidateDate 
        {
            get { return _validateDate; }
            set { _validateDate = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("expirationDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset ExpirationDate 
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("savedDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset SavedDate 
        {
            get { return _savedDate; }
            set { _savedDate = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("pdfUrl", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PdfUrl 
        {
            get { return _pdfUrl; }
            set { _pdfUrl = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("pdfName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PdfName 
        {
            get { return _pdfName; }
            set { _pdfName = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id 
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}

namespace Branelia.DiagnosticTool.Api.Interface
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CentixHIPDtoPagedResultDto 
    {
        private long _totalCount;
        private System.Collections.Generic.ICollection<CentixHIPDto> _items;
        
        public CentixHIPDtoPagedResultDto()
        {
        }
    
        [Newtonsoft.Json.JsonPropertyAttribute("totalCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long TotalCount 
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("items", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<CentixHIPDto> Items 
        {
            get { return _items; }
            set { _items = value; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class HIPDto
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
    }
}
