/*
 * Runs the WPF application's startup and crash handling. The constructor hooks unhandled UI-thread
 * exceptions and reloads settings from the AppData singleton. OnStartup repairs missing or
 * too-small log settings, saves them only if something changed, builds the logger, hands it to
 * AppData and then enforces a single running instance. When an unhandled exception reaches the
 * dispatcher, the handler logs the exception chain, shows a stop box and shuts the application
 * down. UpdateVersionInformation is a data contract with six serialized members.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;
using InfinityCommon;
using InfinitySeven.Properties;

namespace InfinitySeven
{
	/// <summary>
	/// Each DataMember property is serialized by name within this contract namespace, so renaming a
	/// property breaks matching with existing data.
	/// </summary>
	[DataContract(Namespace = "http://infinity7update.example")]
	public class UpdateVersionInformation
	{
		[DataMember]
		public string AvailableVersion { get; set; }
		[DataMember]
		public string Changes { get; set; }
		[DataMember]
		public string Installer { get; set; }
		[DataMember]
		public string ModuleName { get; set; }
		[DataMember]
		public bool MustExist { get; set; }
		[DataMember]
		public string Path { get; set; }
	}

    /// <summary>Interaction logic for App.xaml</summary>
    public partial class App
    {
        public App()
        {
            // Logger stays null until OnStartup runs, which is why the handler checks it before
            // logging.
            Dispatcher.UnhandledException += OnUnhandledException;
            LoadSettings();
        }

        public Log Logger { get; private set; }

        public static void LoadSettings()
        {
            AppData.Instance.Reload();
        }

        public static void SaveSettings()
        {
            AppData.Instance.Save();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            var isDirty = false;
            // The following fixes some bug somewhere that didn't set these settings properly.
            var maximumLogSize = Log.MinLogSize;
            var logLevel = LogLevel.None;
            // A missing setting comes back as null and casts to a null nullable, while a stored
            // value of another type would throw InvalidCastException here.
            var maxSize = (int?) GetSetting("MaximumLogSize");
            var logLvl = (LogLevel?) GetSetting(Log.LogLevelKey);
            if (maxSize == null)
            {
                // This is first time through or the file is corrupt.
                SetSetting("MaximumLogSize", Log.MinLogSize);
                isDirty = true;
            }
            else
                maximumLogSize = maxSize.Value;
            if (logLvl == null)
            {
                SetSetting(Log.LogLevelKey, LogLevel.None);
                isDirty = true;
            }
            else
                logLevel = logLvl.Value;
            // A stored size below Log.MinLogSize is raised to it and written back; this flag
            // delays the notice until the logger exists.
            var isLogSettingSmall = false;
            // Must make sure maximumLogSize in settings file is not too small. This logic handles that.
            if (maximumLogSize < Log.MinLogSize)
            {
                isLogSettingSmall = true;
                maximumLogSize = Log.MinLogSize;
                SetSetting("MaximumLogSize", maximumLogSize);
                isDirty = true;
            }
            // All repairs share one save, so a settings file that is already valid is never
            // rewritten.
            if (isDirty)
                SaveSettings();
            // The logger must exist before SingleInstance.Create, because a second instance logs
            // through app.Logger there before exiting the process.
            Logger = new Log("Infinity.Log", maximumLogSize, logLevel);
            AppData.Instance.SetLogger(Logger);
            // In a second instance this call ends the process, so base.OnStartup never runs there.
            SingleInstance.Create("SierraInfinity", this);
            Logger.LogMessage(InfinitySeven.Properties.Resources.AppLogFileOpened_NT, LogTypes.Info);
            if (isLogSettingSmall)
                Logger.LogMessage(InfinitySeven.Properties.Resources.AppLogSizeUpdated_NT + Log.MinLogSize.ToString(CultureInfo.InvariantCulture), LogTypes.Info);

            base.OnStartup(e);
        }

        static private object GetSetting(string key)
        {
            return AppData.Instance.GetAppSetting(key);
        }

        static private void SetSetting(string key, object value)
        {
            AppData.Instance.SetSetting(Constants.AppSettingsContext, key, value);
        }

        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // We can't write it to the log file if we don't have a log.
            if (Logger != null)
            {
                Exception exception = e.Exception;
                var insertText = " ";
                // At most five exceptions are logged, the outer one plus four inner ones; the
                // first uses a single space as its insert and later ones use the inner-exception
                // text.
                for (var x = 5; exception != null && x > 0; exception = exception.InnerException, x--)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, InfinitySeven.Properties.Resources.AppLogUnhandledException_NT,
                        insertText, exception.Message, exception.StackTrace);
                    Logger.LogMessage(message, LogTypes.Error);
                    insertText = InfinitySeven.Properties.Resources.AppLogInnerException_NT;
                }
            }
            // Marking the exception handled stops WPF's default crash, and the shutdown is done
            // explicitly at the end instead.
            e.Handled = true;

            // If log level is not set or is None, give the user the option to raise the log level.
            var logLevel = (LogLevel?)GetSetting(Log.LogLevelKey);
            // Escalation is offered only when logging is unset or None, which switches the box to
            // Yes and No buttons.
            var allowEscalation = logLevel == null || logLevel.Value == LogLevel.None;
            // At this point, we can't allow the application to keep going because it might corrupt data, duplicate data, etc.
            MessageBoxButton button = allowEscalation ? MessageBoxButton.YesNo : MessageBoxButton.OK;

            var info = allowEscalation ? InfinitySeven.Properties.Resources.AppLogCriticalErrorLoggingInfo1 : InfinitySeven.Properties.Resources.AppLogCriticalErrorLoggingInfo2;
            var errorFormat = InfinitySeven.Properties.Resources.AppLogCriticalError1 + info + InfinitySeven.Properties.Resources.AppLogCriticalError2;
            // Covers an exception that arrives before OnStartup has created the logger.
            var logFileName = Logger != null ? Logger.FileName : InfinitySeven.Properties.Resources.LogAppLoggerFileNameUnknown;
            var errorMessage = string.Format(CultureInfo.InvariantCulture, errorFormat, logFileName,AppData.Instance.AppDataFilePath);
            // Yes can only come from the Yes and No box; it raises logging to AllMessages and
            // saves before the shutdown.
            if (MessageBox.Show(errorMessage, InfinitySeven.Properties.Resources.ApplicationError, button, MessageBoxImage.Stop) == MessageBoxResult.Yes)
            {
                SetSetting(Log.LogLevelKey, LogLevel.AllMessages);
                SaveSettings();
            }
            // Exit the application
            if (Application.Current != null)
                Application.Current.Shutdown();
        }
    }
}
