/*
 * Lets the user enter a reader's IP address. On the button click it validates and pings the
 * address, connects to the Speedway reader, and shows the reader's supported transmit powers and
 * receive sensitivities and its per-antenna factory values. Progress and errors go to GUILogger.
 * IsValid is raised through INotifyPropertyChanged and becomes true only when the sequence ends
 * without an outer exception.
 */
namespace Pulse.RFID
{
	using System;
	using System.ComponentModel;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows;
	using Impinj.OctaneSdk;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		private IPAddress _ipAddress;

		/// <summary>
		/// The focus handlers swap this text in and out; if it is still shown when the button is
		/// clicked, the regex check rejects it.
		/// </summary>
		private const string PLACEHOLDER_IP = "Click here to specify IP adreess";

		private const int DEFAULT_PING_TIMEOUT = 2000;

		private bool _isValid;

		public bool IsValid
		{
			get { return _isValid; }
			set
			{
				_isValid = value;
				OnPropertyChanged("IsValid");
			}
		}

		public MainWindow()
		{
			InitializeComponent();
		}

		private async void Button_Click(object sender, RoutedEventArgs e)
		{
			// Resetting first means a failed attempt leaves IsValid false, and the log holds only
			// this attempt.
			IsValid = false;
			GUILogger.Clear();

			string ipRegex = @"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}";
			var match = Regex.Match(ctrlIPTextBox.Text, ipRegex);
			if (!match.Success)
			{
				GUILogger.Error("Invalid IP address specified");
				return;
			}

			if (!IPAddress.TryParse(ctrlIPTextBox.Text, out _ipAddress))
			{
				GUILogger.Error("Invalid IP address specified");
				return;
			}

			string strPowers = string.Empty;
			string strSensitivities = string.Empty;

			try
			{
				GUILogger.Info(string.Format("Connecting to {0}...", ctrlIPTextBox.Text));
				var pingSender = new Ping();
				// Ping timeout is in milliseconds, so a reply must arrive within 2 seconds.
				var reply = pingSender.Send(ctrlIPTextBox.Text, DEFAULT_PING_TIMEOUT);
				pingSender.Dispose();
				if (reply.Status != IPStatus.Success)
				{
					throw new Exception("IP address cannot be reached with PING");
				}

				GUILogger.Info("PING successful");

				var sreader = new SpeedwayReader();
				// Awaiting the delay hands control back to the dispatcher briefly, so queued UI
				// updates can render before the blocking Connect call.
				await Task.Delay(10);

				sreader.Connect(ctrlIPTextBox.Text);

				// The feature query and the factory query each have their own catch, so a failure
				// in one is logged while the other still runs and the reader is still
				// disconnected.
				try
				{
					GUILogger.Info("Querying reader features...");
					var settings = sreader.QueryFeatureSet();

					foreach (TxPowerEntry entry in settings.TxPowers.Entries)
					{
						if (strPowers.Length > 0)
						{
							strPowers += ", ";
						}

						strPowers += entry.Dbm;
					}

					ctrlPowers.Text = strPowers;
					GUILogger.Info(string.Format("TxPowers: {0}", strPowers));

					foreach (RxSensitivityEntry sensEntry in settings.RxSensitivities.Entries)
					{
						if (strSensitivities.Length > 0)
						{
							strSensitivities += ", ";
						}

						strSensitivities += sensEntry.Dbm;
					}

					ctrlSensitivities.Text = strSensitivities;
					GUILogger.Info(string.Format("RxSensitivities: {0}", strSensitivities));
				}
				catch (Exception ex1)
				{
					GUILogger.Error(string.Format("Error: {0}", ex1.Message));
				}
				
				try
				{
					GUILogger.Info("Querying factory settings...");
					var settings = sreader.QueryFactorySettings();
					// These are reset so the factory values do not append to the feature lists.
					// Each antenna adds "|value", so two antennas at 30 dBm give "|30|30".
					strPowers = string.Empty;
					strSensitivities = string.Empty;

					foreach (AntennaSettings ant in settings.Antennas)
					{
						strPowers += string.Format("|{0}", ant.TxPowerInDbm);
						strSensitivities += string.Format("|{0}", ant.RxSensitivityInDbm);
					}

					ctrlFactoryPower.Text = strPowers;
					ctrlFactorySensitivity.Text = strSensitivities;
					GUILogger.Info(string.Format("Factory settings: Powers: {0} Sensitivities: {1}", strPowers, strSensitivities));
					GUILogger.Info(string.Format("Factory settings: ReportMonde: {0}, IncludeAntenna: {1}", settings.Report.Mode, settings.Report.IncludeAntennaPortNumber));
				}
				catch (Exception ex2)
				{
					GUILogger.Error(string.Format("Error in factory settings log on: {0}", ex2.Message));
				}

				GUILogger.Info("Disconnecting...");
				sreader.Disconnect();

				IsValid = true;
				GUILogger.Info("Info query complete");
			}
			catch (Exception ex)
			{
				GUILogger.Error(ex.Message);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		private void OnIPTextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			if (ctrlIPTextBox.Text == PLACEHOLDER_IP)
			{
				ctrlIPTextBox.Text = "";
			}
		}

		private void OnIPTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			if (ctrlIPTextBox.Text == string.Empty)
			{
				ctrlIPTextBox.Text = PLACEHOLDER_IP;
			}
		}
	}
}
