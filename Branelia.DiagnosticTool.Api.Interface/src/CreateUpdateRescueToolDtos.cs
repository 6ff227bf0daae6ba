using Branelia.DiagnosticTool.Api.Interface;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Net.Http;
using System.ComponentModel.DataAnnotations;

namespace Branelia.DiagnosticTool.Api.Interface {
	using System = global::System;
	

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
	public class CreateUpdateRescueToolDataDto {

		[Newtonsoft.Json.JsonProperty("switchToHighSpeedCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long SwitchToHighSpeedCount { get; set; }

		[Newtonsoft.Json.JsonProperty("timeSpeedLow", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeSpeedLow { get; set; }

		[Newtonsoft.Json.JsonProperty("timeSpeedHigh", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeSpeedHigh { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureMotorDerateCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int TemperatureMotorDerateCount { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureBridgeDerateCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int TemperatureBridgeDerateCount { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureOilDerateCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int TemperatureOilDerateCount { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureMotorShutdownCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int TemperatureMotorShutdownCount { get; set; }

		[Newtonsoft.Json.JsonProperty("pressureTop_kbar", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long PressureTop_kbar { get; set; }

		[Newtonsoft.Json.JsonProperty("voltageBatteryTop_kV", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long VoltageBatteryTop_kV { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureMotorTop_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TemperatureMotorTop_kC { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureBridgeTop_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TemperatureBridgeTop_kC { get; set; }

		[Newtonsoft.Json.JsonProperty("temperatureOilTop_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TemperatureOilTop_kC { get; set; }

		[Newtonsoft.Json.JsonProperty("timeSpeedIdle", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeSpeedIdle { get; set; }

		[Newtonsoft.Json.JsonProperty("timeStage1", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeStage1 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeStage2", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeStage2 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeStage3", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeStage3 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeStage4", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeStage4 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeStage5", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeStage5 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeHighpressureStageSector1", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeHighpressureStageSector1 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeHighpressureStageSector2", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeHighpressureStageSector2 { get; set; }

		[Newtonsoft.Json.JsonProperty("timeHighpressureStageSector3", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long TimeHighpressureStageSector3 { get; set; }

		[Newtonsoft.Json.JsonProperty("switchOnCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int SwitchOnCount { get; set; }

		[Newtonsoft.Json.JsonProperty("spare", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int Spare { get; set; }

		[Newtonsoft.Json.JsonProperty("hasPressureSensor", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool HasPressureSensor { get; set; }

		[Newtonsoft.Json.JsonProperty("savedDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset SavedDate { get; set; }

		[Newtonsoft.Json.JsonProperty("rangeTypeLogs", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<CreateUpdateRangeTypeLogDto> RangeTypeLogs { get; set; }

		[Newtonsoft.Json.JsonProperty("rescueTool", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public CreateUpdateRescueToolDto RescueTool { get; set; }

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
	public class CreateUpdateRescueToolDto {

		[Newtonsoft.Json.JsonProperty("articleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ArticleNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("revisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string RevisionNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("serialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string SerialNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("hasPressureSensor", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool HasPressureSensor { get; set; }

		[Newtonsoft.Json.JsonProperty("softwareVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string SoftwareVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("escSerialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string EscSerialNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("escSoftwareFirmwareVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string EscSoftwareFirmwareVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("bluetoothSerialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string BluetoothSerialNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("bluetoothFirmwareVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string BluetoothFirmwareVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("hdsApplicationVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string HdsApplicationVersion { get; set; }

	}

    /// <summary>
    /// Update class for ArticleRevisionSerial
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateArticleRevisionSerialMutationDto 
    {
        private string _oldArticleNumber;
        private string _oldRevisionNumber;
        private string _oldSerialNumber;
        private string _newArticleNumber;
        private string _newRevisionNumber;
        private string _newSerialNumber;

        public CreateUpdateArticleRevisionSerialMutationDto()
        {
        }

        [Newtonsoft.Json.JsonProperty("oldArticleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OldArticleNumber
        {
            get { return _oldArticleNumber; }
            set { _oldArticleNumber = value; }
        }

        [Newtonsoft.Json.JsonProperty("oldRevisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OldRevisionNumber
        {
            get { return _oldRevisionNumber; }
            set { _oldRevisionNumber = value; }
        }

        [Newtonsoft.Json.JsonProperty("oldSerialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OldSerialNumber
        {
            get { return _oldSerialNumber; }
            set { _oldSerialNumber = value; }
        }

        [Newtonsoft.Json.JsonProperty("newArticleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string NewArticleNumber
        {
            get { return _newArticleNumber; }
            set { _newArticleNumber = value; }
        }

        [Newtonsoft.Json.JsonProperty("newRevisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string NewRevisionNumber
        {
            get { return _newRevisionNumber; }
            set { _newRevisionNumber = value; }
        }

        [Newtonsoft.Json.JsonProperty("newSerialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string NewSerialNumber
        {
            get { return _newSerialNumber; }
            set { _newSerialNumber = value; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateRangeTypeLogDto {
        private RangeType _type;
        private long _runningTime;
        private long _count;

        public CreateUpdateRangeTypeLogDto() {
        }

        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RangeType Type {
            get { return _type; }
            set {
                _type = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("runningTime", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long RunningTime {
            get { return _runningTime; }
            set {
                _runningTime = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("count", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Count {
            get { return _count; }
            set {
                _count = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateOpenAndCloseTimeDto {
        private string _articleNumber;
        private string _revisionNumber;
        private string _serialNumber;
        private bool _hasPressureSensor;
        private long _openTime;
        private long _openTimeXml;
        private double _openOilTemperature;
        private long _closeTime;
        private long _closeTimeXml;
        private double _closeOilTemperature;
        private System.DateTimeOffset _measureDate;

        public CreateUpdateOpenAndCloseTimeDto() {
        }

        [Newtonsoft.Json.JsonProperty("articleNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ArticleNumber {
            get { return _articleNumber; }
            set {
                _articleNumber = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("revisionNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RevisionNumber {
            get { return _revisionNumber; }
            set {
                _revisionNumber = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("serialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SerialNumber {
            get { return _serialNumber; }
            set {
                _serialNumber = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("hasPressureSensor", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool HasPressureSensor {
            get { return _hasPressureSensor; }
            set {
                _hasPressureSensor = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("openTime", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long OpenTime {
            get { return _openTime; }
            set {
                _openTime = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("openTimeXml", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long OpenTimeXml {
            get { return _openTimeXml; }
            set {
                _openTimeXml = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("openOilTemperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double OpenOilTemperature {
            get { return _openOilTemperature; }
            set {
                _openOilTemperature = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("closeTime", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long CloseTime {
            get { return _closeTime; }
            set {
                _closeTime = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("closeTimeXml", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long CloseTimeXml {
            get { return _closeTimeXml; }
            set {
                _closeTimeXml = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("closeOilTemperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double CloseOilTemperature {
            get { return _closeOilTemperature; }
            set {
                _closeOilTemperature = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("measureDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset MeasureDate {
            get { return _measureDate; }
            set {
                _measureDate = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateRescueToolLogDto 
    {
        private ToolErrorType _status;
        private int _stage;
        private int _temperatureMotor_kC;
        private int _temperatureBridge_kC;
        private int _temperatureOil_kC;
        private long _pressureOil_kC;
        private long _voltageBattery_kV;
        private long _speed_krpm;
        private long _filteredTorque_Nm;
        private long _batteryCurrent_A;
        private long _timeStamp;
        private long _motorCurrent_kA;
        private int _temperatureBattery_kC;
        private long _index;
        private System.DateTimeOffset _savedDate;
        private CreateUpdateRescueToolDto _rescueTool;
    
        public CreateUpdateRescueToolLogDto()
        {
        }
    
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [Newtonsoft.Json.JsonProperty("status", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ToolErrorType Status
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
        
        [Newtonsoft.Json.JsonProperty("stage", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Stage
        {
            get
            {
                return this._stage;
            }
            set
            { 
                this._stage = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("temperatureMotor_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TemperatureMotor_kC
        {
            get
            {
                return this._temperatureMotor_kC;
            }
            set
            { 
                this._temperatureMotor_kC = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("temperatureBridge_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TemperatureBridge_kC
        {
            get
            {
                return this._temperatureBridge_kC;
            }
            set
            { 
                this._temperatureBridge_kC = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("temperatureOil_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TemperatureOil_kC
        {
            get
            {
                return this._temperatureOil_kC;
            }
            set
            { 
                this._temperatureOil_kC = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("pressureOil_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long PressureOil_kC
        {
            get
            {
                return this._pressureOil_kC;
            }
            set
            { 
                this._pressureOil_kC = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("voltageBattery_kV", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long VoltageBattery_kV
        {
            get
            {
                return this._voltageBattery_kV;
            }
            set
            { 
                this._voltageBattery_kV = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("speed_krpm", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Speed_krpm
        {
            get
            {
                return this._speed_krpm;
            }
            set
            { 
                this._speed_krpm = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("filteredTorque_Nm", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long FilteredTorque_Nm
        {
            get
            {
                return this._filteredTorque_Nm;
            }
            set
            { 
                this._filteredTorque_Nm = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("batteryCurrent_A", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long BatteryCurrent_A
        {
            get
            {
                return this._batteryCurrent_A;
            }
            set
            { 
                this._batteryCurrent_A = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("timeStamp", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long TimeStamp
        {
            get
            {
                return this._timeStamp;
            }
            set
            { 
                this._timeStamp = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("motorCurrent_kA", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long MotorCurrent_kA
        {
            get
            {
                return this._motorCurrent_kA;
            }
            set
            { 
                this._motorCurrent_kA = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("temperatureBattery_kC", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TemperatureBattery_kC
        {
            get
            {
                return this._temperatureBattery_kC;
            }
            set
            { 
                this._temperatureBattery_kC = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("index", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Index
        {
            get
            {
                return this._index;
            }
            set
            { 
                this._index = value;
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
        
        [Newtonsoft.Json.JsonProperty("rescueTool", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public CreateUpdateRescueToolDto RescueTool
        {
            get
            {
                return this._rescueTool;
            }
            set
            { 
                this._rescueTool = value;
            }
        }
    
    }

}
