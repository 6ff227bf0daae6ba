namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    /// <summary>
    /// Update class for BatteryData
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateBatteryDataDto 
    {
        private int? _underVoltage;
        private int? _loadOvercur;
        private int? _chargeOvercur;
        private int? _shortCircuit;
        private int? _overVoltage;
        private int? _fetOvertemp;
        private int? _packOvertemp;
        private int? _packUndertemp;
        private int? _preChargeShort;
        private int? _swVersion;
        private int? _hwVersion;
        private int _stateOfHealth;
        private int _cycleCount;
        private System.DateTimeOffset _savedDate;
        private CreateUpdateBatteryDto _battery;

        public CreateUpdateBatteryDataDto()
        {
        }

        [Newtonsoft.Json.JsonProperty("underVoltage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? UnderVoltage
        {
            get { return _underVoltage; }
            set { _underVoltage = value; }
        }

        [Newtonsoft.Json.JsonProperty("loadOvercur", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LoadOvercur
        {
            get { return _loadOvercur; }
            set { _loadOvercur = value; }
        }

        [Newtonsoft.Json.JsonProperty("chargeOvercur", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? ChargeOvercur
        {
            get { return _chargeOvercur; }
            set { _chargeOvercur = value; }
        }

        [Newtonsoft.Json.JsonProperty("shortCircuit", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? ShortCircuit
        {
            get { return _shortCircuit; }
            set { _shortCircuit = value; }
        }

        [Newtonsoft.Json.JsonProperty("overVoltage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? OverVoltage
        {
            get { return _overVoltage; }
            set { _overVoltage = value; }
        }

        [Newtonsoft.Json.JsonProperty("fetOvertemp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? FetOvertemp
        {
            get { return _fetOvertemp; }
            set { _fetOvertemp = value; }
        }

        [Newtonsoft.Json.JsonProperty("packOvertemp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? PackOvertemp
        {
            get { return _packOvertemp; }
            set { _packOvertemp = value; }
        }

        [Newtonsoft.Json.JsonProperty("packUndertemp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? PackUndertemp
        {
            get { return _packUndertemp; }
            set { _packUndertemp = value; }
        }

        [Newtonsoft.Json.JsonProperty("preChargeShort", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? PreChargeShort
        {
            get { return _preChargeShort; }
            set { _preChargeShort = value; }
        }

        [Newtonsoft.Json.JsonProperty("swVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? SwVersion
        {
            get { return _swVersion; }
            set { _swVersion = value; }
        }

        [Newtonsoft.Json.JsonProperty("hwVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? HwVersion
        {
            get { return _hwVersion; }
            set { _hwVersion = value; }
        }

        [Newtonsoft.Json.JsonProperty("stateOfHealth", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int StateOfHealth
        {
            get { return _stateOfHealth; }
            set { _stateOfHealth = value; }
        }

        [Newtonsoft.Json.JsonProperty("cycleCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CycleCount
        {
            get { return _cycleCount; }
            set { _cycleCount = value; }
        }

        [Newtonsoft.Json.JsonProperty("savedDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset SavedDate
        {
            get { return _savedDate; }
            set { _savedDate = value; }
        }

        [Newtonsoft.Json.JsonProperty("battery", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public CreateUpdateBatteryDto Battery
        {
            get { return _battery; }
            set { _battery = value; }
        }
    }

    /// <summary>
    /// Update class for Battery
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateBatteryDto 
    {
        private string _model;
        private string _serialNumber;
        private System.Collections.Generic.ICollection<CreateUpdateBatteryDataDto> _batteryDatas;

        public CreateUpdateBatteryDto()
        {
        }

        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        [Newtonsoft.Json.JsonProperty("serialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        [Newtonsoft.Json.JsonProperty("batteryDatas", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<CreateUpdateBatteryDataDto> BatteryDatas
        {
            get { return _batteryDatas; }
            set { _batteryDatas = value; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class BatteryDataDto 
    {
        private System.Nullable<int> _underVoltage;
        private System.Nullable<int> _loadOvercur;
        private System.Nullable<int> _chargeOvercur;
        private System.Nullable<int> _shortCircuit;
        private System.Nullable<int> _overVoltage;
        private System.Nullable<int> _fetOvertemp;
        private System.Nullable<int> _packOvertemp;
        private System.Nullable<int> _packUndertemp;
        private System.Nullable<int> _preChargeShort;
        private System.Nullable<int> _hwVersion;
        private System.Nullable<int> _swVersion;
        private int _stateOfHealth;
        private int _cycleCount;
        private System.DateTimeOffset _savedDate;
        private BatteryDto _battery;
        private int _id;
        
        public BatteryDataDto()
        {
        }
    
        [Newtonsoft.Json.JsonPropertyAttribute("underVoltage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> UnderVoltage 
        {
            get { return _underVoltage; }
            set { _underVoltage = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("loadOvercur", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> LoadOvercur 
        {
            get { return _loadOvercur; }
            set { _loadOvercur = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("chargeOvercur", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> ChargeOvercur 
        {
            get { return _chargeOvercur; }
            set { _chargeOvercur = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("shortCircuit", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> ShortCircuit 
        {
            get { return _shortCircuit; }
            set { _shortCircuit = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("overVoltage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> OverVoltage 
        {
            get { return _overVoltage; }
            set { _overVoltage = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("fetOvertemp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> FetOvertemp 
        {
            get { return _fetOvertemp; }
            set { _fetOvertemp = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("packOvertemp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> PackOvertemp 
        {
            get { return _packOvertemp; }
            set { _packOvertemp = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("packUndertemp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> PackUndertemp 
        {
            get { return _packUndertemp; }
            set { _packUndertemp = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("preChargeShort", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> PreChargeShort 
        {
            get { return _preChargeShort; }
            set { _preChargeShort = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("hwVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> HwVersion 
        {
            get { return _hwVersion; }
            set { _hwVersion = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("swVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Nullable<int> SwVersion 
        {
            get { return _swVersion; }
            set { _swVersion = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("stateOfHealth", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int StateOfHealth 
        {
            get { return _stateOfHealth; }
            set { _stateOfHealth = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("cycleCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CycleCount 
        {
            get { return _cycleCount; }
            set { _cycleCount = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("savedDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset SavedDate 
        {
            get { return _savedDate; }
            set { _savedDate = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("battery", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public BatteryDto Battery 
        {
            get { return _battery; }
            set { _battery = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id 
        {
            get { return _id; }
            set { _id = value; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class BatteryDto 
    {
        private string _model;
        private string _serialNumber;
        private System.Collections.Generic.ICollection<BatteryDataDto> _batteryDatas;
        private int _id;
        
        public BatteryDto()
        {
        }
    
        [Newtonsoft.Json.JsonPropertyAttribute("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model 
        {
            get { return _model; }
            set { _model = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("serialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SerialNumber 
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("batteryDatas", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<BatteryDataDto> BatteryDatas 
        {
            get { return _batteryDatas; }
            set { _batteryDatas = value; }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id 
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
