// Stand-in for the Speedway RFID reader device and the Octane SDK that talks to it: neither can be
// had here. It models one four-port reader in memory and holds only what MainWindow calls.
namespace Impinj.OctaneSdk
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The stand-in reader: queries answer only between Connect and Disconnect.
	/// </summary>
	public class SpeedwayReader
	{
		private const double MIN_TX_POWER = 10.0;
		private const double MAX_TX_POWER = 32.5;
		private const double TX_POWER_STEP = 0.25;
		private const double MIN_RX_SENSITIVITY = -80.0;
		private const double MAX_RX_SENSITIVITY = -30.0;
		private const int ANTENNA_COUNT = 4;

		private string _address;

		public void Connect(string address)
		{
			_address = address;
		}

		public void Disconnect()
		{
			_address = null;
		}

		public FeatureSet QueryFeatureSet()
		{
			EnsureConnected();
			var features = new FeatureSet();
			for (double dbm = MIN_TX_POWER; dbm <= MAX_TX_POWER; dbm += TX_POWER_STEP)
			{
				features.TxPowers.Entries.Add(new TxPowerEntry { Dbm = dbm });
			}

			for (double dbm = MIN_RX_SENSITIVITY; dbm <= MAX_RX_SENSITIVITY; dbm++)
			{
				features.RxSensitivities.Entries.Add(new RxSensitivityEntry { Dbm = dbm });
			}

			return features;
		}

		/// <summary>
		/// Factory settings: every port at full power and the most sensitive receive level.
		/// </summary>
		public Settings QueryFactorySettings()
		{
			EnsureConnected();
			var settings = new Settings();
			for (int port = 1; port <= ANTENNA_COUNT; port++)
			{
				settings.Antennas.Add(new AntennaSettings { TxPowerInDbm = MAX_TX_POWER, RxSensitivityInDbm = MIN_RX_SENSITIVITY });
			}

			return settings;
		}

		private void EnsureConnected()
		{
			if (_address == null)
			{
				throw new InvalidOperationException("The reader is not connected");
			}
		}
	}

	public class FeatureSet
	{
		public EntryTable<TxPowerEntry> TxPowers { get; } = new EntryTable<TxPowerEntry>();

		public EntryTable<RxSensitivityEntry> RxSensitivities { get; } = new EntryTable<RxSensitivityEntry>();
	}

	public class EntryTable<T>
	{
		public List<T> Entries { get; } = new List<T>();
	}

	public class TxPowerEntry
	{
		public double Dbm { get; set; }
	}

	public class RxSensitivityEntry
	{
		public double Dbm { get; set; }
	}

	public class Settings
	{
		public List<AntennaSettings> Antennas { get; } = new List<AntennaSettings>();

		public ReportSettings Report { get; } = new ReportSettings();
	}

	public class AntennaSettings
	{
		public double TxPowerInDbm { get; set; }

		public double RxSensitivityInDbm { get; set; }
	}

	public class ReportSettings
	{
		public ReportMode Mode { get; set; } = ReportMode.Individual;

		public bool IncludeAntennaPortNumber { get; set; } = true;
	}

	public enum ReportMode
	{
		Individual
	}
}
