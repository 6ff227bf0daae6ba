namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class RemoteServiceErrorResponse
    {
        [Newtonsoft.Json.JsonProperty("error", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public RemoteServiceErrorInfo Error { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class RemoteServiceErrorInfo
    {
        [Newtonsoft.Json.JsonProperty("code", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Code { get; set; }

        [Newtonsoft.Json.JsonProperty("message", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Message { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class GetFeatureListResultDto
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class UpdateFeaturesDto
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class GetPermissionListResultDto
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ModuleApiDescriptionModel
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class TypeApiDescriptionModel
    {
    }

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

    #pragma warning restore 1591
}

namespace Branelia.DiagnosticTool.Api.Interface
{
    #pragma warning disable 219, 612, 618
    #nullable enable

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ApplicationApiDescriptionModel 
    {
        private global::System.Collections.Generic.IDictionary<string, ModuleApiDescriptionModel>? _modules;
        
        private global::System.Collections.Generic.IDictionary<string, TypeApiDescriptionModel>? _types;
    
        public ApplicationApiDescriptionModel()
        {
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("modules", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.IDictionary<string, ModuleApiDescriptionModel>? Modules
        {
            get
            {
                return _modules;
            }
            
            set
            {
                _modules = value;
            }
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("types", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.IDictionary<string, TypeApiDescriptionModel>? Types
        {
            get
            {
                return _types;
            }
            
            set
            {
                _types = value;
            }
        }
    
    }

}

namespace Branelia.DiagnosticTool.Api.Interface
{
    #pragma warning disable 219, 612, 618
    #nullable enable

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ApplicationAuthConfigurationDto 
    {
        private global::System.Collections.Generic.IDictionary<string, bool?>? _policies;
        
        private global::System.Collections.Generic.IDictionary<string, bool?>? _grantedPolicies;
    
        public ApplicationAuthConfigurationDto()
        {
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("policies", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.IDictionary<string, bool?>? Policies
        {
            get
            {
                return _policies;
            }
            
            set
            {
                _policies = value;
            }
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("grantedPolicies", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.IDictionary<string, bool?>? GrantedPolicies
        {
            get
            {
                return _grantedPolicies;
            }
            
            set
            {
                _grantedPolicies = value;
            }
        }
    
    }

}

namespace Branelia.DiagnosticTool.Api.Interface
{
    #pragma warning disable 219, 612, 618
    #nullable enable

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ApplicationFeatureConfigurationDto 
    {
        private global::System.Collections.Generic.IDictionary<string, string>? _values;
    
        public ApplicationFeatureConfigurationDto()
        {
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("values", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.IDictionary<string, string>? Values
        {
            get
            {
                return _values;
            }
            
            set
            {
                _values = value;
            }
        }
    
    }

}

namespace Branelia.DiagnosticTool.Api.Interface
{
    #pragma warning disable 219, 612, 618
    #nullable enable

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ApplicationGlobalFeatureConfigurationDto 
    {
        private global::System.Collections.Generic.ICollection<string>? _enabledFeatures;
    
        public ApplicationGlobalFeatureConfigurationDto()
        {
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("enabledFeatures", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.ICollection<string>? EnabledFeatures
        {
            get
            {
                return _enabledFeatures;
            }
            
            set
            {
                _enabledFeatures = value;
            }
        }
    
    }

}

namespace Branelia.DiagnosticTool.Api.Interface
{
    #pragma warning disable 219, 612, 618
    #nullable enable

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class ApplicationSettingConfigurationDto 
    {
        private global::System.Collections.Generic.IDictionary<string, string>? _values;
    
        public ApplicationSettingConfigurationDto()
        {
        }
        
        [global::Newtonsoft.Json.JsonPropertyAttribute("values", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::System.Collections.Generic.IDictionary<string, string>? Values
        {
            get
            {
                return _values;
            }
            
            set
            {
                _values = value;
            }
        }
    
    }

}
