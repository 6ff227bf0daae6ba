namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateToolCheckDto 
    {
        private string _version;
        private string _model;
        private string _articleType;
        private string _articleNumber;
        private string _serialNumber;
        private string _revisionNumber;
        private bool _hasPressureSensor;
        private ToolCheckStatus _status;
        private System.DateTimeOffset _validateDate;
        private System.Collections.Generic.ICollection<CreateUpdateToolCheckSnapShotDto> _snapShots;
        private System.DateTimeOffset _savedDate;
    
        public CreateUpdateToolCheckDto()
        {
        }
    
        [Newtonsoft.Json.JsonProperty("version", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Version
        {
            get
            {
                return this._version;
            }
            set
            { 
                this._version = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model
        {
            get
            {
                return this._model;
            }
            set
            { 
                this._model = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("articleType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleType
        {
            get
            {
                return this._articleType;
            }
            set
            { 
                this._articleType = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("articleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleNumber
        {
            get
            {
                return this._articleNumber;
            }
            set
            { 
                this._articleNumber = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("serialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
            set
            { 
                this._serialNumber = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("revisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RevisionNumber
        {
            get
            {
                return this._revisionNumber;
            }
            set
            { 
                this._revisionNumber = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("hasPressureSensor", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool HasPressureSensor
        {
            get
            {
                return this._hasPressureSensor;
            }
            set
            { 
                this._hasPressureSensor = value;
            }
        }
        
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [Newtonsoft.Json.JsonProperty("status", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ToolCheckStatus Status
        {
            get
            {
                return this._status;
            }
            set
            { 
                this._status = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("validateDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset ValidateDate
        {
            get
            {
                return this._validateDate;
            }
            set
            { 
                this._validateDate = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("snapShots", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<CreateUpdateToolCheckSnapShotDto> SnapShots
        {
            get
            {
                return this._snapShots;
            }
            set
            { 
                this._snapShots = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("savedDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset SavedDate
        {
            get
            {
                return this._savedDate;
            }
            set
            { 
                this._savedDate = value;
            }
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateToolCheckSnapShotDto : CreateUpdateHIPSnapShotDataDto
    {
    }
}
