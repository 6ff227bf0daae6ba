/*
 * Drives an HDQ interface to read values from a connected tool and turn them into model objects.
 * EnsureHDQServiceAvailable picks the first interface found, opens it and sends the tool an enable
 * command; every fetch needs that interface, or it throws. FetchValues walks a model's property
 * mappings, and each mapping goes through FetchValue, SendRequest, WriteToHDQ and ReadFromHDQ,
 * with up to five tries until a response passes its CRC check. CreateValueFromData then converts
 * the response payload by the property's type name. The HDQInterface field is the state that all
 * of these calls share.
 */
namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO.Ports;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Extensions;
    using Model;
    using ToolCommands;
    using ToolModels;

    public partial class ToolService : IDisposable
    {
        /// <summary>
        /// First byte of every frame written: 0x55 marks a plain request with no payload, 0xAA a
        /// command that carries data and a CRC.
        /// </summary>
        private static class MessageType
        {
            public static readonly byte Request = 0x55;
            public static readonly byte Command = 0XAA;
        }

        /// <summary>
        /// Only text in exactly this layout converts to a DateTime; anything else becomes
        /// DateTime.MinValue.
        /// </summary>
        private const string DateTimeFormatString = "yyyy-MM-dd HH:mm:ss";
        private HDQService hdqSvc;

        private readonly ToolDefinitionProvider toolDefinitions;
        private HDQInterface HDQInterface;

        private readonly ToolModelInfoProvider toolModelInfoProvider;
        private readonly ToolDataSerializer toolDataSerializer;
        private readonly ToolCommandInfoProvider toolCommandInfoProvider;

        public event EventHandler<ToolInterfaceEventArgs> ToolInterfaceEvent;
        /// <summary>
        /// Time of the last scan in EnsureHDQServiceAvailable, used to decide whether a fresh scan
        /// is due.
        /// </summary>
        private DateTimeOffset lastScan;

        /// <summary>
        /// Attempt limit shared by FetchValue, FetchPropertyValues and SendCommand, with a 2 ms
        /// pause after each failed attempt.
        /// </summary>
        private const int Retries = 5;
        private const int timeoutValue = 14;

        public ToolService(ToolDefinitionProvider toolDefinitionProvider,
            ToolModelInfoProvider toolModelInfoProvider,
            ToolCommandInfoProvider toolCommandInfoProvider,
            ToolDataSerializer toolDataSerializer)
        {
            this.toolDefinitions = toolDefinitionProvider;
            this.toolModelInfoProvider = toolModelInfoProvider;
            this.toolDataSerializer = toolDataSerializer;
            this.toolCommandInfoProvider = toolCommandInfoProvider;

            // Only the service is created here; no interface is opened until
            // EnsureHDQServiceAvailable or ScanInterfaces runs.
            this.hdqSvc = new HDQService();
        }

        public void ClearBuffer()
        {
            // Reads and discards up to 1024 bytes in non-extended mode with a 40 ms read delay, so
            // stale bytes don't prefix the next response.
            ReadFromHDQ(1024, false, out _, 40);
        }

        private void HdqSvc_HDQInterfaceDetectionEvent(object sender, HDQInterfaceDetectionEventArgs e)
        {
            ScanInterfaces();
        }

        /// <summary>
        /// Uses only the first interface found and compares serial numbers; a different device is
        /// closed and the new one opened, and each open or close raises ToolInterfaceEvent.
        /// </summary>
        private void ScanInterfaces()
        {
            var interfaces = hdqSvc.GetAvailableHDQInterfaces();
            if (interfaces != null && interfaces.Count > 0)
            {
                var iface = interfaces.FirstOrDefault();
                if (this.HDQInterface != null)
                {
                    // We have an interface, and Scanning finds a different interface, HDQ Disc
                    if (this.HDQInterface.SerialNumber != iface.SerialNumber)
                    {
                        CloseInterface();
                        this.HDQInterface = iface;
                        OpenInterface();
                    }
                }
                else // Scanning finds an interface
                {
                    this.HDQInterface = iface;
                    OpenInterface();
                }
            }
            else // Scanning does not find an interface
            {
                if (this.HDQInterface != null)
                {
                    CloseInterface();
                }
                this.HDQInterface = null;
            }
        }

        public void EndRequest()
        {
            // Both of these calls need an opened interface; with HDQInterface null they throw
            // NullReferenceException.
            this.HDQInterface.EnableTransmission();
        }

        public void BeginRequest()
        {
            this.HDQInterface.DisableTransmission();
        }

        private void OpenInterface()
        {
            this.HDQInterface.Open();
            ToolInterfaceEvent?.Invoke(this, new ToolInterfaceEventArgs(ConnectionStatus.Connected));
        }

        private void CloseInterface()
        {
            this.HDQInterface.Close();
            ToolInterfaceEvent?.Invoke(this, new ToolInterfaceEventArgs(ConnectionStatus.Disconnected));
        }

        public bool EnsureHDQServiceAvailable()
        {
            // Rescans when the service or interface is missing or lastScan.IsAgo(2000) holds;
            // otherwise it returns the current state without touching the hardware.
            if (hdqSvc == null || HDQInterface == null || lastScan.IsAgo(2000))
            {
                if (hdqSvc == null)
                {
                    hdqSvc = new HDQService();
                }

                var interfaces = hdqSvc.GetAvailableHDQInterfaces();
                if (interfaces != null && interfaces.Count > 0)
                {
                    var iface = interfaces.FirstOrDefault();
                    // A device with the same serial number is kept as is, so a rescan doesn't
                    // reset a working connection.
                    if (this.HDQInterface != null && iface.SerialNumber == this.HDQInterface.SerialNumber)
                    {
                        // no need to do anything, this is the same device as we have already configured
                    }
                    else
                    {
                        // Passed by ref so the field itself is disposed and cleared before the new
                        // interface is assigned.
                        ShutdownHDQInterface(ref this.HDQInterface);

                        // New device or some issue with comms, reconfigure the device selection
                        this.HDQInterface = iface;
                        // Opens the interface directly rather than through OpenInterface, so
                        // ToolInterfaceEvent isn't raised on this path.
                        this.HDQInterface.Open();
                        this.HDQInterface.EnableTransmission();

                        // Sends the enable command twice, with 100 ms pauses, before any fetch is
                        // attempted on the new device.
                        var enableCommand = new EnableToolCommand();
                        SendCommand<short>(enableCommand);
                        System.Threading.Thread.Sleep(100);
                        SendCommand<short>(enableCommand);
                        System.Threading.Thread.Sleep(100);
                    }
                }
                else
                {
                    ShutdownHDQInterface(ref this.HDQInterface);
                }
                // Set after every rescan, including one that found no device, so the next check
                // waits for the interval again.
                lastScan = DateTimeOffset.Now;
            }
            return HDQInterface != null;
        }

        public void EnsureHDQServiceOffline()
        {
            // Disposes the service and clears the field, so the next EnsureHDQServiceAvailable
            // builds a new service and rescans.
            if (hdqSvc != null)
            {
                hdqSvc.Dispose();
                hdqSvc = null;

                ShutdownHDQInterface(ref this.HDQInterface);
            }
        }

        public string GetComPort()
        {
            // Needs hdqSvc, so it throws NullReferenceException after EnsureHDQServiceOffline
            // until the service is recreated.
            return hdqSvc.GetComPort();
        } // method GetComPort

        /// <summary>
        /// Takes the reference by ref so that disposing also sets the caller's field to null.
        /// </summary>
        private void ShutdownHDQInterface(ref HDQInterface hdqIf)
        {
            if (hdqIf != null)
            {
                hdqIf.Dispose();
                hdqIf = null;
            }
        }

        public IToolModel FetchValues<T>() where T : IToolModel
        {
            return this.FetchValues(typeof(T));
        }

        /// <summary>
        /// Returns null when no property received a value; when only some do, the rest keep their
        /// defaults.
        /// </summary>
        public IToolModel FetchValues(Type t)
        {
            if (this.HDQInterface == null)
            {
                throw new ToolServiceException("HDQ Interface is not present or connected",
                    ToolServiceException.FormalReason.HDQInterfaceNotPresent);
            }

            // Model info comes from the provider; a type it doesn't know throws NoToolModelInfo
            // below rather than returning null.
            var modelInfo = toolModelInfoProvider.GetInfo(t);
            if (modelInfo != null)
            {
                var instance = Activator.CreateInstance(t);
                var valueFetched = false;
                foreach (var propertyMapping in modelInfo.Properties)
                {
                    if (propertyMapping is ToolModelInfo.ToolModelPropertyMapping mapping)
                    {
                        // Uses |= so that one successful property is enough to return the
                        // instance; each mapping is still fetched even after a failure.
                        valueFetched |= FetchPropertyValue(mapping, instance);
                    }
                    else if (propertyMapping is ToolModelInfo.ToolModelErrorLogPropertyMapping errorLogMapping)
                    {
                        valueFetched |= FetchErrorLogValue(errorLogMapping, instance);
                    }
                    else
                    {
                        throw new ToolServiceException($"Unsupported tool model property mapping type: {propertyMapping.GetType()}",
                            ToolServiceException.FormalReason.UnsupportedToolModelPropertyMapping);
                    }
                }

                if (!valueFetched)
                {
                    return null;
                }

                return instance as IToolModel;
            }
            throw new ToolServiceException($"Missing tool model info for model type " + t.Name + ". Did you add it to the ToolService initialization?",
                ToolServiceException.FormalReason.NoToolModelInfo
            );
        }

        private object FetchValue(ToolRequestDescriptor descriptor, Type t)
        {
            // Each attempt sends a new request; a missing response or bad CRC leads to a retry,
            // and after five failures it returns null. An unsupported target type throws from
            // CreateValueFromResponse instead of retrying.
            for (var retries = 0; retries < Retries; retries++)
            {
                var response = SendRequest(descriptor);
                if (response != null && response.IsCRCValid)
                {
                    return CreateValueFromResponse(t, response, descriptor);
                }
                Thread.Sleep(2);
            }
            return null;
        }

        private bool FetchPropertyValue(ToolModelInfo.ToolModelPropertyMapping mapping, object instance)
        {
            var result = FetchValue(mapping.RequestDescriptor, mapping.PropertyInfo.PropertyType);
            if (result != null)
            {
                mapping.PropertyInfo.SetValue(instance, result);
                return true;
            }
            return false;
        }

        private bool FetchErrorLogValue(ToolModelInfo.ToolModelErrorLogPropertyMapping mapping, object instance)
        {
            // The reset request returns the number of log entries; a failed fetch gives null, and
            // null > 0 is false, so no array is set.
            var eventCount = (int?)FetchValue(mapping.ResetIteratorDescriptor, typeof(int));
            if (eventCount > 0)
            {
                var events = new ErrorLogDataStruct[(int)eventCount];
                // One iterate request per entry, in order; for a count of 3 that is one reset and
                // three iterate requests, filling an array of three.
                for (var i = 0; i < eventCount; i++)
                {
                    events[i] = (ErrorLogDataStruct)FetchValue(mapping.IterateDescriptor, typeof(ErrorLogDataStruct));
                }
                mapping.PropertyInfo.SetValue(instance, events);
                return true;
            }
            return false;
        }


        // Looks through all the properties of the target T.  If a property is encountered with the HDQParameter attribute, it will be
        // assumed that the retrieved string is to be assigned to that property
        public IToolModel FetchValuesOrg(Type t)
        {
            if (this.HDQInterface == null)
            {
                throw new ToolServiceException("HDQ Interface is not present or connected",
                                    ToolServiceException.FormalReason.HDQInterfaceNotPresent);
            }

            var a = t.GetCustomAttributes(typeof(HDQToolAttribute), false);

            if (a.Length > 0)
            {
                var ai = a.FirstOrDefault() as HDQToolAttribute;
                var toolName = ai.ToolName;
                var tool = toolDefinitions.GetTool(toolName);

                if (tool != null)
                {
                    // Includes non-public instance properties, so attributed private properties
                    // are filled too.
                    var properties = t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    var numAttribs = properties.Where(p => p.HasAttribute<HDQParameterAttribute>()).Count();
                    if (numAttribs == 0)
                    {
                        throw new ToolServiceException("Type " + t.Name + " has no HDQParameter attributes", ToolServiceException.FormalReason.NoHDQStructuredData);
                    }
                    try
                    {
                        return this.FetchPropertyValues(t, properties, tool) as IToolModel;
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                }
                else
                {
                    throw new ToolServiceException("Tool Collection does not contain a record for the tool defined by " + toolName, ToolServiceException.FormalReason.NoSuchToolDefinition);
                }
            }
            else
            {
                throw new ToolServiceException("Type " + t.Name + " is missing the expected HDQTool attribute", ToolServiceException.FormalReason.MissingHDQToolAttribute);
            }
        }


        // Looks through all the properties of the target array.  If a property is encountered with the HDQParameter attribute, it will be
        // assumed that the retrieved string is to be assigned to that property
        private T FetchPropertyValues<T>(PropertyInfo[] properties, ToolDefinition tool) where T : class
        {
            // Returns null when no property could be read, because the untyped overload creates
            // the instance only on first success.
            T result = default(T);
            var prelimResult = this.FetchPropertyValues(typeof(T), properties, tool);
            if (prelimResult != null)
            {
                result = (T)prelimResult;
            }
            return result;
        }

        // Looks through all the properties of the target array.  If a property is encountered with the HDQParameter attribute, it will be
        // assumed that the retrieved string is to be assigned to that property
        private object FetchPropertyValues(Type t, PropertyInfo[] properties, ToolDefinition tool)
        {
            object retObj = null;
            foreach (var prop in properties)
            {
                var attrib = prop.GetCustomAttributes<HDQParameterAttribute>(false).FirstOrDefault();
                if (attrib != null)
                {
                    // Default the parameter name to be the property name... if it can't be found in the tool collection then it is of no use.
                    var parameterName = string.IsNullOrWhiteSpace(attrib.ParameterName) ? prop.Name : attrib.ParameterName;
                    var descr = tool.RequestDescriptors.Where(d => d.Name.ToLowerInvariant() == parameterName.ToLowerInvariant()).FirstOrDefault();
                    if (descr == null)
                    {
                        // A property without a matching descriptor is skipped silently and keeps
                        // its default.
                        continue;
                    }

                    for (var i = 0; i < Retries; i++)
                    {
                        // create a new model instance the first time we get some data from the tool
                        var response = this.SendRequest(descr);
                        if (response != null && response.IsCRCValid)
                        {
                            var prelimValue = CreateValueFromResponse(prop, response, descr);
                            if (retObj == null)
                            {
                                // Created only on the first valid response, so a null return means
                                // that no property was read.
                                retObj = Activator.CreateInstance(t);
                            }
                            prop.SetValue(retObj, prelimValue);
                            break;
                        }
                        Thread.Sleep(2);
                    }
                }
            }
            return retObj;
        }

        private object CreateValueFromResponse(PropertyInfo prop, HDQResponse response, ToolRequestDescriptor descr)
        {
            return CreateValueFromResponse(prop.PropertyType, response, descr);
        }

        private T CreateValueFromResponse<T>(HDQResponse response, ToolRequestDescriptor descr)
        {
            return (T)CreateValueFromResponse(typeof(T), response, descr);
        }

        private object CreateValueFromResponse(Type type, HDQResponse response, ToolRequestDescriptor descr)
        {
            // A missing Factor means no scaling; the payload is taken from the third byte up to,
            // but not including, the last byte: 7 bytes of data give offsets 2 to 5.
            var factor = descr.Factor ?? 1.0;
            var value = CreateValueFromData(type, response.Data, 2, response.Data.Length - 3, factor);
            if (value == null)
            {
                // Unsupported types throw here, while the public CreateValueFromData<T> returns
                // default(T) for them.
                throw new ToolServiceException("unsupported fetch value return type: " + type.Name, ToolServiceException.FormalReason.UnsupportedToolModelDataType);
            }
            return value;
        }

        public T CreateValueFromData<T>(byte[] data, int start, int len)
        {
            var value = CreateValueFromData(typeof(T), data, start, len);
            if (value == null)
            {
                return default(T);
            }
            return (T)value;
        }

        public object CreateValueFromData(Type valueType, byte[] data, int start, int len, double factor = 1.0)
        {
            // Dispatch uses the type's simple name only, so any type with one of these names takes
            // that branch.
            switch (valueType.Name)
            {
                case nameof(Int16):
                    // Only Int16 applies the factor, cutting off any fraction: raw 250 with factor
                    // 0.1 gives 25. Int32 and Double ignore the factor.
                    return (short)(ByteExtensions.ToInt(data, start, len) * factor);
                case nameof(Int32):
                    return ByteExtensions.ToInt(data, start, len);
                case nameof(Double):
                    return (Double)ByteExtensions.ToInt(data, start, len);
                case nameof(String):
                    // Text stops at the first non-readable byte; when there is none, the whole
                    // span is used.
                    var stringEnd = data.IndexOfFirstNonReadable(start, len);
                    var strlen = stringEnd < 0 ? len : stringEnd - start;
                    return Encoding.ASCII.GetString(data, start, strlen);
                case nameof(DateTime):
                    var dateEnd = data.IndexOfFirstNonReadable(start, len);
                    var dateLength = dateEnd < 0 ? len : dateEnd - start;
                    // A failed parse is ignored, and result is then DateTime.MinValue;
                    // AssumeUniversal reads the text as UTC.
                    DateTime.TryParseExact(Encoding.ASCII.GetString(data, start, dateLength), DateTimeFormatString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var result);
                    return result;
                case nameof(ErrorLogDataStruct):
                    // The structured types ignore start and len and always take offset 2 and
                    // Data.Length - 3 of the whole array.
                    return toolDataSerializer.Deserialize<ErrorLogDataStruct>(data, 2, data.Length - 3);
                case nameof(LoggingDataStruct):
                    return toolDataSerializer.Deserialize<LoggingDataStruct>(data, 2, data.Length - 3);
                case nameof(BatteryErrorLogDataStruct):
                    return toolDataSerializer.Deserialize<BatteryErrorLogDataStruct>(data, 2, data.Length - 3);
            }
            return null;
        }

        // Sends a request.  The response is expected to match the requested parameter.
        public HDQResponse SendRequest(ToolRequestDescriptor request)
        {
            // Uses a 5-byte response when the descriptor gives no size; only one attempt is made
            // here, so retries are up to the callers.
            var len = request.ResponseSize ?? 5;
            return SendRequest((byte)request.RequestCode.Value, len, request.Extended, request.WriteDelay, request.ReadDelay);
        }

        public HDQResponse SendRequest(byte request, int expectedResponseSize, bool isExtended, int writeDelay = 20, int readDelay = 20)
        {
            // A request frame carries no data, so null is passed for the payload.
            return WriteToHDQ(MessageType.Request, request, null, expectedResponseSize, isExtended, writeDelay, readDelay);
        }

        public T SendCommand<T>(byte[] data, int expectedResponseSize, ToolRequestDescriptor requestDescriptor)
        {
            var request = (byte)requestDescriptor.RequestCode.Value;
            // Returns default(T) after five failed attempts, and that can't be told apart from a
            // real zero result.
            for (var i = 0; i < Retries; i++)
            {
                var response = WriteToHDQ(MessageType.Command, request, data, expectedResponseSize, requestDescriptor.Extended, requestDescriptor.WriteDelay, requestDescriptor.ReadDelay);
                if (response != null && response.IsCRCValid)
                {
                    return CreateValueFromResponse<T>(response, requestDescriptor);
                }
                Thread.Sleep(2);
            }
            return default(T);
        }

        /// <summary>
        /// General purpose request sender.
        /// </summary>
        /// <param name="cmdType">The command type.  Valid values are 0x55 (Request) or 0xAA (Command)</param>
        /// <param name="request">The #define request identifier or command identifier to use.  For instance, RSDISC_VERSION_INFO or ENABLE_TOOL_CMD</param>
        /// <param name="expectedResponseSize">If the response is different from the default 4 data-byte response, set the expected response size here</param>
        /// <param name="isExtended">Used to indicate the message will use extended-format</param>
        /// <param name="writeDelay">writing delay in ms</param>
        /// <param name="readDelay">reading delay in ms.  Larger may be needed during extended transfer</param>
        public HDQResponse WriteToHDQ(byte cmdType, byte request, byte[] data, int expectedResponseSize, bool isExtended, int writeDelay, int readDelay)
        {
            // The request is: (Start:StartCode), (StopMSB:StopLSB)
            if (cmdType == MessageType.Request)
            {
                // A request is just the two bytes type and code; any other cmdType is sent as a
                // command frame.
                HDQInterface.Write(writeDelay, new byte[] { cmdType, request });
            }
            else
            {
                // Non-extended with 4 data bytes gives 4 + 2 + 1 = 7 bytes, with the CRC placed at
                // index 6. Extended gives 9 bytes, still with the CRC at index 6 and two more
                // bytes after it.
                var cmdLen = isExtended ? 3 : 1;    // extended has a 2 byte footer: CRC + ETX
                var messageLength = (data?.Length ?? 0) + 2 + cmdLen;   // 2 lead byte + checksum
                var message = new byte[messageLength];

                // Build the message
                message[0] = cmdType;
                message[1] = request;
                if (data != null)
                {
                    Buffer.BlockCopy(data, 0, message, 2, data.Length);
                }
                message.SetCRC(messageLength - cmdLen);
                if (isExtended)
                {
                    // Escaping runs after the CRC is set, so the CRC covers the raw bytes;
                    // escaping returns a new array, which is why message is reassigned.
                    message = message.EscapeBytes(); // stuff data
                    message.SetExtendedBytes(); // stamp prefix and ETX
                }

                // Write the message
                HDQInterface.Write(writeDelay, message);
            }
            // Every write, of either type, is followed by a read, and the response is validated
            // for the same framing mode.
            var response = new HDQResponse(ReadFromHDQ(expectedResponseSize, isExtended, out var count, readDelay)) { BytesReceived = count };
            response.Validate(isExtended);
            return response;
        }

        /// <param name="count">An out parameter that indicates the exact number of bytes that we were able to read.  This number can be less that expected</param>
        public byte[] ReadFromHDQ(int expectedResponseSize, bool isExtended, out int count, int readDelay)
        {
            // Data starts after Start + ResponseCode + Length, and is of DataLenth size.  
            // The response is: (Start, ResponseType, Length, (DataMSB:DataLSB)*), (StopMSB:StopLSB)
            uint bytesRead = 0;
            // In non-extended mode this single read is the whole response, however many bytes
            // actually arrived.
            byte[] inData = this.HDQInterface.ReadBytes((uint)expectedResponseSize, ref bytesRead, readDelay);
            if (isExtended)
            {
                // Extended responses may be longer than expected because of escaping, so it keeps
                // reading one byte at a time until the DLE and ETX pair appears or a read returns
                // nothing.
                while (!inData.ContainsDLEAndETX())
                {
                    uint tempBytesRead = 0;
                    byte[] tempBuffer = this.HDQInterface.ReadBytes(1, ref tempBytesRead, readDelay);
                    if (tempBytesRead == 0)  // didn't read a byte, we're done reading
                    {
                        break;
                    }

                    // The array grows by one for each extra byte, and bytesRead keeps count, so
                    // count reflects those bytes too.
                    Array.Resize(ref inData, inData.Length + 1);
                    Array.Copy(tempBuffer, 0, inData, inData.Length - 1, 1);
                    bytesRead++;
                }

                // Unescaping runs only when more bytes arrived than expected; an extended response
                // that fits the expected size is returned as read.
                if (expectedResponseSize < bytesRead)
                {
                    inData = inData.UnescapeBytes(expectedResponseSize);
                }
            }
            count = (int)bytesRead;
            return inData;
        }

        public IEnumerable<string> GetKnownTools()
        {
            // Returns a lazy query over the tool definitions' names; it is evaluated each time it
            // is enumerated.
            return toolDefinitions.Tools.Select(t => t.Name);
        }

        public void Dispose()
        {
            // Only the interface is released; afterwards the field is null, so fetches throw
            // HDQInterfaceNotPresent until EnsureHDQServiceAvailable runs again.
            ShutdownHDQInterface(ref this.HDQInterface);
        }
    }
}
