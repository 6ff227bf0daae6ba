/*
 * Builds the AutoMapper configuration that turns device read-outs, inspection configurations and
 * local database records into view-model observables, stored entities and upload DTOs. Register is
 * the single entry point and adds four groups of maps to one configuration expression: HIP
 * inspection, general tool and battery data, ToolCheck, and configuration import. Most maps rely
 * on AutoMapper's matching of member names, and explicit rules are added only where names differ,
 * values need converting, or nested objects must be built or flattened. The maps chain: raw
 * logging structs become database entities, and those entities later become create/update DTOs.
 */
using AutoMapper.Configuration;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.ViewModels.Configuration;
using Branelia.DiagnosticTool.Desktop.ViewModels.HIP;
using Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP.HDQModels;
using Branelia.DiagnosticTool.HIP.HIPModels;
using Branelia.DiagnosticTool.HIP.Model;
using System.Linq;

namespace Branelia.DiagnosticTool
{
    public static class AutoMapperRegistrar
    {
        /// <summary>
        /// Adds every group of maps to the caller's expression, so each map is available once the
        /// caller builds a mapper configuration from it.
        /// </summary>
        public static void Register(MapperConfigurationExpression cfg)
        {
            RegisterHIPMappings(cfg);
            RegisterMappings(cfg);
            RegisterToolCheckMappings(cfg);
            RegisterConfigurationMappings(cfg);
        }

        /// <summary>
        /// Covers rescue tools, batteries, HDQ device structs, firmware and open/close times, most
        /// of which flow from a device struct to an entity and then to a DTO.
        /// </summary>
        private static void RegisterMappings(MapperConfigurationExpression cfg)
        {
            // Rescuetools
            cfg.CreateMap<DiagnosticToolData, CreateUpdateRescueToolDataDto>()
                .ForMember(dto => dto.RescueTool, opt => opt.MapFrom(src =>
                    new CreateUpdateRescueToolDto
                    {
                        ArticleNumber = src.ArticleNumber,
                        SerialNumber = src.SerialNumber
                    }
                ));

            // Like the tool data map above, the flat article and serial number of a log row become
            // the nested RescueTool object the DTO expects.
            cfg.CreateMap<DiagnosticToolLog, CreateUpdateRescueToolLogDto>()
                .ForMember(dto => dto.RescueTool, opt => opt.MapFrom(src =>
                    new CreateUpdateRescueToolDto
                    {
                        ArticleNumber = src.ArticleNumber,
                        SerialNumber = src.SerialNumber
                    }
                ));

            cfg.CreateMap<RangeTypeLog, CreateUpdateRangeTypeLogDto>();

            cfg.CreateMap<LogEntry, CreateUpdateStoreLogEntryDto>();

            // Batteries
            cfg.CreateMap<DiagnosticBatteryData, CreateUpdateBatteryDataDto>()
                .ForMember(dto => dto.Battery, opt => opt.MapFrom(src =>
                    new CreateUpdateBatteryDto
                    {
                        SerialNumber = src.SerialNumber,
                        Model = src.Model
                    }
                ));

            // HDQ Models
            cfg.CreateMap<BatteryErrorLogDataStruct, DiagnosticBatteryData>();

            // IncludeMembers lets destination members that BatteryLoggingData lacks be filled from
            // its Errorcounter object, through the BatteryErrorLogDataStruct map registered just
            // above.
            cfg.CreateMap<BatteryLoggingData, DiagnosticBatteryData>()
                .IncludeMembers(x => x.Errorcounter);

            // Status is a plain numeric cast to ToolErrorType, so any raw value is kept even if
            // the enum does not name it. Every measurement except BatteryCurrent goes through the
            // FromIQFromKilo extension, while BatteryCurrent uses FromIQ, matching its _A rather
            // than kilo-unit destination name.
            cfg.CreateMap<ErrorLogDataStruct, DiagnosticToolLog>()
                .ForMember(dest => dest.Status, opt => opt.MapFrom(source => (ToolErrorType)source.Status))
                .ForMember(dest => dest.TemperatureMotor_kC, opt => opt.MapFrom(source => source.TMotor.FromIQFromKilo()))
                .ForMember(dest => dest.TemperatureBridge_kC, opt => opt.MapFrom(source => source.TBridge.FromIQFromKilo()))
                .ForMember(dest => dest.TemperatureOil_kC, opt => opt.MapFrom(source => source.TOil.FromIQFromKilo()))
                .ForMember(dest => dest.PressureOil_kC, opt => opt.MapFrom(source => source.PressureOil.FromIQFromKilo()))
                .ForMember(dest => dest.VoltageBattery_kV, opt => opt.MapFrom(source => source.VoltageBattery.FromIQFromKilo()))
                .ForMember(dest => dest.Speed_krpm, opt => opt.MapFrom(source => source.RPM.FromIQFromKilo()))
                .ForMember(dest => dest.FilteredTorque_Nm, opt => opt.MapFrom(source => source.FilteredTorque.FromIQFromKilo()))
                .ForMember(dest => dest.BatteryCurrent_A, opt => opt.MapFrom(source => source.BatteryCurrent.FromIQ()))
                .ForMember(dest => dest.TimeStamp, opt => opt.MapFrom(source => source.Timestamp))
                .ForMember(dest => dest.MotorCurrent_kA, opt => opt.MapFrom(source => source.MotorCurrent.FromIQFromKilo()))
                .ForMember(dest => dest.TemperatureBattery_kC, opt => opt.MapFrom(source => source.TBattery.FromIQFromKilo()));

            // The three device range logs are concatenated in a fixed order and tagged by origin,
            // so for example 2 old power entries, 3 power entries and 1 pressure entry give 6
            // RangeTypeLogs whose first two are OldPowerLog. The four peak values are converted
            // explicitly, and everything else comes from the nested Data struct through
            // IncludeMembers.
            cfg.CreateMap<RescueToolLoggingData, DiagnosticToolData>()
                .ForMember(dest => dest.RangeTypeLogs,
                    opt => opt.MapFrom(src => src.Data.OldPowerLog.Select(a => new RangeTypeLog
                    {
                        Type = Desktop.DataAccess.Enums.RangeType.OldPowerLog,
                        Count = a.Count,
                        RunningTime = a.RunningTime
                    }).Concat(src.Data.PowerLog.Select(a => new RangeTypeLog
                    {
                        Type = Desktop.DataAccess.Enums.RangeType.PowerLog,
                        Count = a.Count,
                        RunningTime = a.RunningTime
                    })).Concat(src.Data.PressureLog.Select(a => new RangeTypeLog
                    {
                        Type = Desktop.DataAccess.Enums.RangeType.PressureLog,
                        Count = a.Count,
                        RunningTime = a.RunningTime
                    }))))
                .ForMember(dest => dest.PressureTop_kbar,
                    opt => opt.MapFrom(src => src.Data.PressureTop_kbar.FromIQFromKilo()))
                .ForMember(dest => dest.TemperatureMotorTop_kC,
                    opt => opt.MapFrom(src => src.Data.TemperatureMotorTop_kC.FromIQFromKilo()))
                .ForMember(dest => dest.TemperatureBridgeTop_kC,
                    opt => opt.MapFrom(src => src.Data.TemperatureBridgeTop_kC.FromIQFromKilo()))
                .ForMember(dest => dest.TemperatureOilTop_kC,
                    opt => opt.MapFrom(src => src.Data.TemperatureOilTop_kC.FromIQFromKilo()))
                .IncludeMembers(x => x.Data);

            // Used by the IncludeMembers(x => x.Data) call above to copy the remaining same-named
            // members of the nested struct.
            cfg.CreateMap<LoggingDataStruct, DiagnosticToolData>();

            // These two maps run the other way, from stored entities back to HDQ tool models.
            cfg.CreateMap<Desktop.DataAccess.Entities.RangeTypeLog, HDQ.ToolModels.RangeLog>();
            cfg.CreateMap<DiagnosticToolLog, ToolLog>();

            cfg.CreateMap<FirmwareDto, Desktop.DataAccess.Entities.Firmware>();

            //OpenAndCloseTime
            cfg.CreateMap<OpenAndCloseTimeModel, Desktop.DataAccess.Entities.OpenAndCloseTime>();

            // The DTO names the stored SavedDate MeasureDate, so that member needs an explicit
            // rule.
            cfg.CreateMap<OpenAndCloseTime, CreateUpdateOpenAndCloseTimeDto>()
                .ForMember(dto => dto.MeasureDate, opt =>
                    opt.MapFrom(src => src.SavedDate));

        }

        /// <summary>
        /// Configures mappings for the Inspection Protocol (HIP) subsystem.
        /// </summary>
        private static void RegisterHIPMappings(MapperConfigurationExpression cfg)
        {
            // The same ConfigurationModel feeds both the full configuration observable and a
            // lighter list item.
            cfg.CreateMap<ConfigurationModel, HIPConfigurationObservable>();
            cfg.CreateMap<ConfigurationModel, HIPDefinitionListItemObservable>();

            cfg.CreateMap<ArticleTypeModel, HIPArticleTypeObservable>();

            // Define the base class mapping first
            cfg.CreateMap<SectionModel, HIPMainSectionObservable>();

            // Define the derived class mapping and inherit the base class mapping using 'As<>'
            cfg.CreateMap<SectionModel, HIPSectionObservable>().As<HIPMainSectionObservable>();

            // Define mappings for HIPInspectionObservable and inherit to derived classes
            cfg.CreateMap<InspectionModel, HIPInspectionObservable>()
                .Include<VisualInspectionModel, HIPVisualInspectionObservable>()
                .Include<DiagnosticInspectionModel, HIPDiagnosticInspectionObservable>()
                .ForMember(dest => dest.Question, opt => opt.MapFrom(src =>
                    !string.IsNullOrEmpty(src.Question) ? src.Question.Trim('\n') : src.Question));

            // Define mappings for derived classes
            cfg.CreateMap<VisualInspectionModel, HIPVisualInspectionObservable>();
            // Selected through the Include on the InspectionModel map when the source object is a
            // DiagnosticInspectionModel at run time.
            cfg.CreateMap<DiagnosticInspectionModel, HIPDiagnosticInspectionObservable>();

            // Flattens every inspection of every section into one list. Because the SectionModel
            // map redirects to HIPMainSectionObservable through As<>, mapped sections pass the
            // type filter. Each inspection's Passed must hold a value, because .Value is read. For
            // section "3" and inspection "2", QuestionReference is "3.2" and SectionReference is
            // "S:3".
            cfg.CreateMap<HIPConfigurationObservable, HIPResult>()
                .ForMember(dest => dest.Inspections, opt =>
                    opt.MapFrom(src => src.Sections
                        .Where(section => section is HIPMainSectionObservable)
                        .SelectMany(section => (section as HIPMainSectionObservable).Inspections, (section, inspection) => new HIPInspectionResult
                        {
                            Passed = inspection.Passed.Value,
                            QuestionReference = $"{section.Reference}.{inspection.Reference}",
                            SectionReference = $"S:{section.Reference}",
                            Remarks = inspection.Remarks
                        })));

            // The battery temperature is lifted from the nested Battery object, and the remaining
            // members come from the nested Tool data through the ToolSnapShotData map below.
            cfg.CreateMap<SnapShot, HIPSnapShotDataModel>()
                .ForMember(dto => dto.BatteryTemperature, opt => opt.MapFrom(src => src.Battery.Temperature))
                .IncludeMembers(x => x.Tool);

            cfg.CreateMap<PressureSnapShot, HIPPressureSnapShotDataModel>();

            cfg.CreateMap<ToolSnapShotData, HIPSnapShotDataModel>();

            // Json holds the whole HIPResult serialized with Newtonsoft, and both dates are
            // reduced to UTC DateTime values, so 10:00 at +02:00 is stored as 08:00 UTC.
            cfg.CreateMap<HIPResult, HIPEntry>()
                .ForMember(dest => dest.Json, opt => opt.MapFrom(src => Newtonsoft.Json.JsonConvert.SerializeObject(src)))
                .ForMember(dest => dest.ValidateDate, opt => opt.MapFrom(src => src.ValidateDate.UtcDateTime))
                .ForMember(dest => dest.ExpirationDate, opt => opt.MapFrom(src => src.ExpirationDate.UtcDateTime));

            // These DTO maps rely only on name matching, and the nested inspection and snapshot
            // lists use the element maps that follow.
            cfg.CreateMap<HIPResult, CreateUpdateHIPDto>();
            cfg.CreateMap<HIPInspectionResult, CreateUpdateHIPInspectionDto>();

            cfg.CreateMap<HIPSnapShotDataModel, CreateUpdateHIPSnapShotDataDto>();
            cfg.CreateMap<HIPPressureSnapShotDataModel, CreateUpdateHIPPressureSnapShotDataDto>();
        }


        /// <summary>
        /// Configures the AutoMapper settings for the ToolCheck sections.
        /// </summary>
        /// <param name="cfg">The mapper configuration expression provided by AutoMapper.</param>
        private static void RegisterToolCheckMappings(MapperConfigurationExpression cfg)
        {
            // Mirrors the HIP group for ToolCheck observables, including trimming leading and
            // trailing newlines from the Question text, which leaves null or empty text unchanged.
            cfg.CreateMap<ConfigurationModel, ToolCheckConfigurationObservable>();
            cfg.CreateMap<SectionModel, ToolCheckSectionObservable>();

            // Base class mapping from InspectionModel to ToolCheckInspectionObservable
            cfg.CreateMap<InspectionModel, ToolCheckInspectionObservable>()
                .Include<VisualInspectionModel, ToolCheckVisualInspectionObservable>()
                .Include<DiagnosticInspectionModel, ToolCheckDiagnosticInspectionObservable>()
                .ForMember(dest => dest.Question, opt => opt.MapFrom(src =>
                    !string.IsNullOrEmpty(src.Question) ? src.Question.Trim('\n') : src.Question));

            // Mapping for the derived class VisualInspectionObservable
            cfg.CreateMap<VisualInspectionModel, ToolCheckVisualInspectionObservable>();

            // Mapping for the derived class DiagnosticInspectionObservable
            cfg.CreateMap<DiagnosticInspectionModel, ToolCheckDiagnosticInspectionObservable>();

            // Mapping for SectionModel to ToolCheckMainSectionObservable
            cfg.CreateMap<SectionModel, ToolCheckMainSectionObservable>();

            // Mapping for SectionModel that is not a main section
            cfg.CreateMap<SectionModel, ToolCheckSectionObservable>().As<ToolCheckMainSectionObservable>();

            // ToolCheckConfigurationObservable to HIPResult mapping
            cfg.CreateMap<ToolCheckConfigurationObservable, HIPResult>()
                .ForMember(dest => dest.Inspections, opt =>
                    opt.MapFrom(src => src.ToolCheckSections
                        .Where(section => section is ToolCheckMainSectionObservable)
                        .SelectMany(section => (section as ToolCheckMainSectionObservable).Inspections, (section, inspection) => new HIPInspectionResult
                        {
                            Passed = inspection.Passed.Value,
                            QuestionReference = $"{section.Reference}.{inspection.Reference}",
                            SectionReference = $"{section.Reference}",
                            Remarks = inspection.Remarks
                        })));

            // Built the same way as the HIP snapshot map: the battery temperature is taken
            // explicitly and the tool values come through IncludeMembers.
            cfg.CreateMap<SnapShot, ToolCheckSnapShotData>()
                .ForMember(dest => dest.BatteryTemperature, opt =>
                    opt.MapFrom(src => src.Battery.Temperature))
                .IncludeMembers(x => x.Tool);

            cfg.CreateMap<ToolSnapShotData, ToolCheckSnapShotData>();

            cfg.CreateMap<ToolCheckSnapShotData, CreateUpdateToolCheckSnapShotDto>();

            // Only ValidateDate needs a rule, to turn the offset date into its UTC DateTime, and
            // the other entry members match by name.
            cfg.CreateMap<ToolCheckConfigurationObservable, ToolCheckEntry>()
                .ForMember(dest => dest.ValidateDate, opt => opt.MapFrom(src => src.ValidateDate.UtcDateTime));

            // Converts the stored ToolCheck entry into the DTO used for create or update calls.
            cfg.CreateMap<ToolCheckEntry, CreateUpdateToolCheckDto>();
        }

        /// <summary>
        /// Maps imported JSON export DTOs onto configuration, device and parameter observables by
        /// member names alone, so renaming a member on either side silently leaves it unmapped.
        /// </summary>
        private static void RegisterConfigurationMappings(MapperConfigurationExpression cfg)
        {
            cfg.CreateMap<ConfigurationJsonExportDto, ConfigurationObservable>();
            cfg.CreateMap<DeviceJsonExportDto, DeviceObservable>();
            cfg.CreateMap<ParamWithValueJsonExportDto, ParameterObservable>();
        }
    }
}
