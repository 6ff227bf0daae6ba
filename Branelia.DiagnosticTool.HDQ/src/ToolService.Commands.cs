namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Globalization;
    using System.Text;
    using ToolCommands;

    public partial class ToolService
    {
        /// <summary>
        /// Writes the command's value to the request its [HDQParameter] names and returns the
        /// value the tool answers with (default(T) when every attempt fails).
        /// </summary>
        public T SendCommand<T>(IToolCommand<T> command)
        {
            var descriptor = toolCommandInfoProvider.GetInfo(command.GetType())?.RequestDescriptor;
            if (descriptor == null)
            {
                throw new ToolServiceException("No tool definition holds the request of command " + command.GetType().Name,
                    ToolServiceException.FormalReason.NoSuchToolDefinition);
            }
            // The data fills the frame of the request: the response size less type, code and
            // CRC (and the DLE ETX footer of an extended frame).
            var responseSize = descriptor.ResponseSize ?? 5;
            var data = new byte[responseSize - (descriptor.Extended ? 5 : 3)];
            object value = command.Value;
            if (value is DateTime dateTime)
            {
                value = dateTime.ToString(DateTimeFormatString, CultureInfo.InvariantCulture);
            }
            if (value is string text)
            {
                var ascii = Encoding.ASCII.GetBytes(text);
                Buffer.BlockCopy(ascii, 0, data, 0, Math.Min(ascii.Length, data.Length));
            }
            else
            {
                var number = Convert.ToInt64(value);
                for (var i = data.Length - 1; i >= 0; i--, number >>= 8)
                {
                    data[i] = (byte)number;
                }
            }
            return SendCommand<T>(data, responseSize, descriptor);
        }
    }
}
