/*
 * Writes the selected device's parameters to the connected device over Bluetooth and checks the
 * article/serial input text, alongside the plain parameter model classes those steps read.
 * FlashConfigurationDevice first sends the configuration key set to 0 and waits, then sends one
 * Set message per chunk of parameters, and finally passes the full parameter list to
 * CheckSlaveUpdate. IsBusy is reset in the finally block however the run ends.
 */
using GalaSoft.MvvmLight;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Bluetooth;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Essentials;
using Serilog;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
	public partial class ConfigurationViewModel : ViewModelBase
	{
		async Task FlashConfigurationDevice()
		{
			Log.Logger.Information("GUI FlashConfigurationDevice");

			try
			{
				// Returning here still runs the finally block, so IsBusy is set to false even
				// though it was never set to true.
				if (HasUpdate == false) return;

				IsBusy = true;
				isTimedOut = false;

				if (SystemObservable.Configuration == null) return;

				var device = SystemObservable.GetConfigDevice();
				if (device.Parameters.Count > 0)
				{
					// A null ConfigurationKey makes Value throw, and the catch block only logs it,
					// so the flash stops here.
					oldDeviceId = (int)systemObservable.ConfigurationKey.Value;
					IsUpdating = true;
					UpdateMessage = GetLocalizedValue("Configuration.UpdateMessage.Start");

					var data = bluetoothService.GetData(Data.Item.SettingConfigurationKey, new Variant { I = 0 });
					var msg = bluetoothService.GetMessage(Msg.Cmd.Set, data);
					await bluetoothService.SendMessageAsync(msg);

					Progress = 0;
					ShowProgressBar = false;
					await Task.Delay(TimeSpan.FromSeconds(4));

					var chunks = device.Parameters.ChunkBy(1);
					// ProgressMax is set from the chunk count, and each chunk becomes its own Set
					// message.
					ProgressMax = chunks.Count;
					var index = 0;

					Log.Logger.Information("Update parameters");

					foreach (var chunk in chunks)
					{
						var newMsg = bluetoothService.GetMessage(Msg.Cmd.Set);
						foreach (var item in chunk)
						{
							Variant value = GetVariant(item);

							// Enum.TryParse accepts any numeric string even when no member has
							// that value, so IsDefined is also needed; an Index of 999 with no
							// matching Data.Item is skipped and never sent.
							if (!Enum.TryParse(item.Index.ToString(), true, out Data.Item key) || !Enum.IsDefined(typeof(Data.Item), key)) continue;

							var param = bluetoothService.GetData(key, value);
							newMsg.Datas.Add(param);
							index++;
						}

						await bluetoothService.SendMessageAsync(newMsg);
					}


					Thread.Sleep(500);
					await CheckSlaveUpdate(device.Parameters);

				}
			}
			catch (Exception ex)
			{
				LogError(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		async Task<bool> CheckArticleAndSerial()
		{
			await Task.CompletedTask;

			// Only letters, digits, hyphen, dot and underscore are allowed, and the * lets an
			// empty string pass; "AB-12.3_x" is accepted, while "AB 12" fails on the space.
			if (Regex.IsMatch(ArticleAndSerialText, @"^[a-zA-Z0-9-\._]*$"))
			{
				ArticleAndSerialErrorText = string.Empty;
				return true;
			}

			ArticleAndSerialErrorText = ErrorMessageDoesNotMeetRequirement;
			Log.Logger.Error("GUI CheckArticleAndSerial false");

			return false;
		}

		string GetLocalizedValue(string key)
		{
			// Returns null when GetResource returns null for the key.
			return GlobalizedApplication.Instance.GetResource(key)?.ToString();
		}

		void LogError(Exception ex)
		{
			Log.Logger.Error(ex, ex.Message);
		}
	}

	public class DeviceConfigurationObservable
	{
		public DeviceObservable Device { get; set; }
		public int Amount { get; set; }
	}

	/// <summary>
	/// Derives from ObservableObject, but its auto-properties raise no change notifications on
	/// assignment.
	/// </summary>
	public class DeviceObservable : ObservableObject
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public FirmwareDto DongleFirmwareVersion { get; set; }
		public FirmwareDto ESCFirmwareVersion { get; set; }
		public List<ParameterObservable> Parameters { get; set; }
	}

	public class ParameterObservable
	{
		public int Index { get; set; }
		public string Name { get; set; }
		public PatternType Pattern { get; set; }
		public string Value { get; set; }
		public string Regex { get; set; }
		public string DropDownValue { get; set; }
		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		public bool Confirmed { get; set; }
	}
}
