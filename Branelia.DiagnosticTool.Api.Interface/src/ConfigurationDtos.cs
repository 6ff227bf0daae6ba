namespace Branelia.DiagnosticTool.Api.Interface
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ClockDto
    {
        private string _kind;
        public ClockDto()
        {
        }
        [Newtonsoft.Json.JsonProperty("kind", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ConfigurationDto
    {
        private string _articleNumber;
        private string _revisionNumber;
        private string _type;
        private string _model;
        private bool _isSlave;
        private bool _isEnabled;
        private bool _isDeleted;
        private int _deviceId;
        private DeviceDto _device;
        private System.Nullable<System.DateTimeOffset> _lastModificationTime;
        private System.Nullable<System.Guid> _lastModifierId;
        private System.DateTimeOffset _creationTime;
        private System.Nullable<System.Guid> _creatorId;
        private int _id;
        public ConfigurationDto()
        {
        }
        [Newtonsoft.Json.JsonProperty("articleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleNumber
        {
            get { return _articleNumber; }
            set { _articleNumber = value; }
        }
        [Newtonsoft.Json.JsonProperty("revisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RevisionNumber
        {
            get { return _revisionNumber; }
            set { _revisionNumber = value; }
        }
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }
        [Newtonsoft.Json.JsonProperty("isSlave", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsSlave
        {
            get { return _isSlave; }
            set { _isSlave = value; }
        }
        [Newtonsoft.Json.JsonProperty("isEnabled", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        [Newtonsoft.Json.JsonProperty("isDeleted", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }
        [Newtonsoft.Json.JsonProperty("deviceId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }
        [Newtonsoft.Json.JsonProperty("device", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DeviceDto Device
        {
            get { return _device; }
            set { _device = value; }
        }
        [Newtonsoft.Json.JsonProperty("lastModificationTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<System.DateTimeOffset> LastModificationTime
        {
            get { return _lastModificationTime; }
            set { _lastModificationTime = value; }
        }
        [Newtonsoft.Json.JsonProperty("lastModifierId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<System.Guid> LastModifierId
        {
            get { return _lastModifierId; }
            set { _lastModifierId = value; }
        }
        [Newtonsoft.Json.JsonProperty("creationTime", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }
        [Newtonsoft.Json.JsonProperty("creatorId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<System.Guid> CreatorId
        {
            get { return _creatorId; }
            set { _creatorId = value; }
        }
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ConfigurationDtoPagedResultDto
    {
        private long _totalCount;
        private System.Collections.Generic.ICollection<ConfigurationDto> _items;
        public ConfigurationDtoPagedResultDto()
        {
        }
        [Newtonsoft.Json.JsonProperty("totalCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        [Newtonsoft.Json.JsonProperty("items", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<ConfigurationDto> Items
        {
            get { return _items; }
            set { _items = value; }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ConfigurationJsonExportDto
    {
        private string _articleNumber;
        private string _revisionNumber;
        private string _type;
        private string _model;
        private DeviceJsonExportDto _device;
        public ConfigurationJsonExportDto()
        {
        }
        [Newtonsoft.Json.JsonProperty("articleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleNumber
        {
            get { return _articleNumber; }
            set { _articleNumber = value; }
        }
        [Newtonsoft.Json.JsonProperty("revisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RevisionNumber
        {
            get { return _revisionNumber; }
            set { _revisionNumber = value; }
        }
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }
        [Newtonsoft.Json.JsonProperty("device", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DeviceJsonExportDto Device
        {
            get { return _device; }
            set { _device = value; }
        }
    }
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ControllerInterfaceApiDescriptionModel
    {
        private string _type;
        public ControllerInterfaceApiDescriptionModel()
        {
        }
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
