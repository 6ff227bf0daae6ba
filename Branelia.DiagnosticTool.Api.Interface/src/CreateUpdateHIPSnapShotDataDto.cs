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
}
