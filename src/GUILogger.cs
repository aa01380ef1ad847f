/*
 * Writes timestamped lines into the main window's ctrlLog TextBlock, newest first, through static
 * methods that share one lazily created instance. Each message is filtered by level, moved to the
 * UI thread, truncated and stripped of newlines before it is prepended.
 */
namespace Pulse.RFID
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public class GUILogger
	{   // Logging levels: 0 - Error/Important on WPF GUI; 1 - Warning on WPF GUI, 2 - other logging messages
		/// <summary>
		/// Being volatile, together with the lock and the second null check in Instance, makes sure
		/// only one instance is created when several threads log at once.
		/// </summary>
		private static volatile GUILogger instance;

		private static object syncRoot = new Object();

		/// <summary>
		/// This flag is set only once a main window exists, so a lookup made before the window is
		/// created is retried later, but a missing control is searched for only once.
		/// </summary>
		private bool _controlSearched;
		private TextBlock _logControl;
		/// <summary>
		/// At 10, messages of every level from 0 to 2 pass the filter in Log.
		/// </summary>
		private int _logLevel = 10;

		private GUILogger()
		{ }

		private static GUILogger Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
						{
							instance = new GUILogger();
						}
					}
				}

				return instance;
			}
		}

		private TextBlock LogControl
		{
			get
			{
				if (_logControl == null && !_controlSearched)
				{
					try
					{
						var w = Application.Current.MainWindow;
						if (w != null)
						{
							_controlSearched = true;
							_logControl = (TextBlock)w.FindName("ctrlLog");
						}
					}
					catch
					{
						;  // cannot use log, so do nothing
					}
				}
				return _logControl;
			}
		}

		protected static void Log(string message, int logLevel)
		{
			if (logLevel > Instance.LogLevel)
			{
				return;
			}

			// A call from another thread re-runs Log synchronously on the dispatcher, so the
			// TextBlock is touched only on the UI thread.
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.Invoke(delegate
				{
					Log(message, logLevel);
				});

				return;
			}

			if (Instance.LogControl == null)
			{
				return;
			}

			var msg = Instance.BuildMessage(message, true);  // strips newlines
			int maxLogLength = 20000;
			var existing = Instance.LogControl.Text;
			// The old text is capped at 20000 characters before the new line is prepended, so the
			// oldest entries are dropped from the end.
			if (existing.Length > maxLogLength)
			{
				existing = existing.Substring(0, maxLogLength);
			}

			Instance.LogControl.Text = msg + Environment.NewLine + existing;
			((Control)Instance.LogControl.Parent).Visibility = Visibility.Visible;
		}

		protected virtual int MaxLogMessageLength
		{
			get
			{
				return 1000;  // allow 1000 chars before cutting off
			}
		}

		protected virtual string BuildMessage(string message, bool cleanNewLines = true)
		{
			string msg = message;
			if (msg.Length > MaxLogMessageLength)
			{
				msg = msg.Substring(0, MaxLogMessageLength) + "...";
			}

			if (cleanNewLines)
			{
				msg = msg.Replace(Environment.NewLine, " ");
			}

			return string.Format("{0}: {1}", DateTime.Now.ToString("yyyyMMddTHHmmss"), msg);
		}

		public int LogLevel { get { return _logLevel; } }

		public static void Clear()
		{
			Instance.LogControl.Text = string.Empty;
		}

		public static void Error(string message) { Log(message, 0); }

		public static void Important(string message) { Log(message, 0); }

		public static void Warning(string message) { Log(message, 1); }

		public static void Info(string message) { Log(message, 2); }
	}
}
