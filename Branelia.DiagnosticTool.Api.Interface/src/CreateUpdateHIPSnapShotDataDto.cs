namespace Branelia.DiagnosticTool.Api.Interface {
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateHIPSnapShotDataDto {
        private string _sectionReference;
        private string _inspectionReference;
        private int _stage;
        private int _sector;
        private double _current;
        private double _voltage;
        private double _oilTemperature;
        private double _motorTemperature;
        private double _bridgeTemperature;
        private double _batteryTemperature;
        private double _pressure;
        private int _rpm;
        private int _torque;
        private int _power;
        private int _performanceLevel;
        private int _efficiency;
        private int _toolState;

        public CreateUpdateHIPSnapShotDataDto() {
        }

        [Newtonsoft.Json.JsonProperty("sectionReference", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SectionReference {
            get { return _sectionReference; }
            set {
                _sectionReference = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("inspectionReference", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string InspectionReference {
            get { return _inspectionReference; }
            set {
                _inspectionReference = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("stage", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Stage {
            get { return _stage; }
            set {
                _stage = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("sector", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Sector {
            get { return _sector; }
            set {
                _sector = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("current", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double Current {
            get { return _current; }
            set {
                _current = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("voltage", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double Voltage {
            get { return _voltage; }
            set {
                _voltage = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("oilTemperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double OilTemperature {
            get { return _oilTemperature; }
            set {
                _oilTemperature = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("motorTemperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double MotorTemperature {
            get { return _motorTemperature; }
            set {
                _motorTemperature = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("bridgeTemperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double BridgeTemperature {
            get { return _bridgeTemperature; }
            set {
                _bridgeTemperature = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("batteryTemperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double BatteryTemperature {
            get { return _batteryTemperature; }
            set {
                _batteryTemperature = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("pressure", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double Pressure {
            get { return _pressure; }
            set {
                _pressure = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("rpm", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Rpm {
            get { return _rpm; }
            set {
                _rpm = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("torque", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Torque {
            get { return _torque; }
            set {
                _torque = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("power", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Power {
            get { return _power; }
            set {
                _power = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("performanceLevel", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PerformanceLevel {
            get { return _performanceLevel; }
            set {
                _performanceLevel = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("efficiency", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Efficiency {
            get { return _efficiency; }
            set {
                _efficiency = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("toolState", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ToolState {
            get { return _toolState; }
            set {
                _toolState = value;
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
}
