/*
 * Holds the identification data of the connected system and its dongle as bindable properties,
 * plus the selected configuration whose device the flashing code reads through GetConfigDevice.
 * Each setter stores its value and raises PropertyChanged under the property's name, even when the
 * value has not changed. ConfigurationKey raises nothing itself. Instead it pushes its text into
 * ConfigurationKeyStr, which decides whether that text is kept.
 */
using GalaSoft.MvvmLight;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.Configuration
{
    public class SystemObservable : ObservableObject
    {
		#region private properties
		private string model;
		private string type;
		private string articleNumber;
		private string revisionNumber;
		private string serialNumber;
		private uint? configurationKey;
		private string configurationKeyStr;
		private string escSerial;
		private string dongleSerialNumber;
		private string dongleFirmwareVersion;
		private string escArticleNumber;
		private string escFirmwareVersion;
		private byte dongleOperationStatus;
		private ConfigurationObservable configuration;
		#endregion

		#region public properties
		public string Model
		{
			get { return model; }
			set
			{
				model = value;
				RaisePropertyChanged("Model");
			}
		}
		public string Type
		{
			get { return type; }
			set
			{
				type = value;
				RaisePropertyChanged("Type");
			}
		}
		public string ArticleNumber
		{
			get { return articleNumber; }
			set
			{
				articleNumber = value;
				RaisePropertyChanged("ArticleNumber");
			}
		}
		public string RevisionNumber
		{
			get { return revisionNumber; }
			set
			{
				revisionNumber = value;
				RaisePropertyChanged("RevisionNumber");
			}
		}
		public string SerialNumber
		{
			get { return serialNumber; }
			set
			{
				serialNumber = value;
				RaisePropertyChanged("SerialNumber");
			}
		}
		public uint? ConfigurationKey
		{
			get { return configurationKey; }
			set
			{
				configurationKey = value;
				// Nullable ToString gives an empty string for null, so a cleared key becomes ""; a
				// key of 1234 becomes "1234".
				ConfigurationKeyStr = value.ToString();
			}
		}
		public string ConfigurationKeyStr
		{
			get { return configurationKeyStr; }
			set
			{
				// The lifted comparison is false for null. The text is therefore kept only for a
				// key above 0 or a non-empty ArticleNumber, and a key of 0 with no article number
				// stores "". Setting ArticleNumber afterwards does not re-run this check.
				if (ConfigurationKey > 0 || !string.IsNullOrEmpty(ArticleNumber))
					configurationKeyStr = value;
				else
					configurationKeyStr = string.Empty;

				RaisePropertyChanged("ConfigurationKeyStr");
			}
		}
		public string EscSerial
		{
			get { return escSerial; }
			set
			{
				escSerial = value;
				RaisePropertyChanged("EscSerial");
			}
		}
		public string DongleSerialNumber
		{
			get { return dongleSerialNumber; }
			set
			{
				dongleSerialNumber = value;
				RaisePropertyChanged("DongleSerialNumber");
			}
		}
		public string DongleFirmwareVersion
		{
			get { return dongleFirmwareVersion; }
			set
			{
				dongleFirmwareVersion = value;
				RaisePropertyChanged("DongleFirmwareVersion");
			}
		}
		public string EscArticleNumber
		{
			get { return escArticleNumber; }
			set
			{
				escArticleNumber = value;
				RaisePropertyChanged("EscArticleNumber");
			}
		}
		public string EscFirmwareVersion
		{
			get { return escFirmwareVersion; }
			set
			{
				escFirmwareVersion = value;
				RaisePropertyChanged("EscFirmwareVersion");
			}
		}
		public byte DongleOperationalStatus
		{
			get { return dongleOperationStatus; }
			set
			{
				dongleOperationStatus = value;
				RaisePropertyChanged("DongleOperationalStatus");
			}
		}
		public ConfigurationObservable Configuration
		{
			get { return configuration; }
			set
			{
				configuration = value;
				RaisePropertyChanged("Configuration");
			}
		}

		/// <summary>
		/// Plain auto-property, so changes raise no notification.
		/// </summary>
		public bool IsForceUpdating { get; set; }
		#endregion

		#region public methods
		public DeviceObservable GetConfigDevice()
		{
            // Returns null when no Configuration is set.
            return Configuration?.Device;
        }
        #endregion
    }
}
