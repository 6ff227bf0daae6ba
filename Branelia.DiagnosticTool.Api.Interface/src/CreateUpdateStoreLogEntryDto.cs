namespace Branelia.DiagnosticTool.Api.Interface
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.18.0.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public class CreateUpdateStoreLogEntryDto 
    {
        private string _timeStamp;
        private string _level;
        private string _exception;
        private string _renderedMessage;
        private string _properties;
    
        public CreateUpdateStoreLogEntryDto()
        {
        }
    
        [Newtonsoft.Json.JsonProperty("timeStamp", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TimeStamp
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
        
        [Newtonsoft.Json.JsonProperty("level", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Level
        {
            get
            {
                return this._level;
            }
            set
            { 
                this._level = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("exception", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Exception
        {
            get
            {
                return this._exception;
            }
            set
            { 
                this._exception = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("renderedMessage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RenderedMessage
        {
            get
            {
                return this._renderedMessage;
            }
            set
            { 
                this._renderedMessage = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("properties", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Properties
        {
            get
            {
                return this._properties;
            }
            set
            { 
                this._properties = value;
            }
        }
    
    }
}
