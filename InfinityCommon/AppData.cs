using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;

using InfinityCommon;

namespace InfinityCommon
{
	/// <summary>
	/// AppData handles settings files and application settings and provides them to other Infinity components.
	/// </summary>
	[KnownType(typeof(UnitType))]
	[KnownType(typeof(LogLevel))]
	[KnownType(typeof(Firearm))]
	[DataContract]
	[KnownType(typeof(MinuteOfAngleOption))]
	public sealed class AppData
	{
		[DataMember]
		public UnitType Units { get; set; }

		#region Fields

		/// <summary>
		/// Created at type initialization and holds the live state. Instances read back by Reload
		/// are only a source for Initialize.
		/// </summary>
		private static readonly AppData instance = new AppData();
		private List<Bullet> activeBullets;
		private string appDataFilePath;
		private Log logger;
		private EventHandler bulletDataChanged;
		private Dictionary<string, object> pageSettings;
		private Bullet selectedBullet = null;
		/// <summary>
		/// Lets Reload retry from the backup file once. Reload clears it before retrying and
		/// Initialize sets it again.
		/// </summary>
		private bool serializerInitialized = true;
		private bool settingsDirty = false;
		private EventHandler<SettingsEventArgs> settingsChanged;

		#endregion

		#region Events

		/// <summary>
		/// Called when data that affects a calculation has been modified.
		/// </summary>
		public event EventHandler BulletDataChanged
		{
			// Retries until no other thread swapped the delegate between the read and the
			// exchange, so concurrent subscribers are never lost. Remove below works the same way.
			add
			{
				EventHandler tempEventHandler;

				do
				{
					tempEventHandler = bulletDataChanged;
				}
				while (Interlocked.CompareExchange<EventHandler>(ref bulletDataChanged, (EventHandler)Delegate.Combine(tempEventHandler, value), tempEventHandler) != tempEventHandler);
			}

			remove
			{
				EventHandler tempEventHandler;

				do
				{
					tempEventHandler = bulletDataChanged;
				}
				while (Interlocked.CompareExchange<EventHandler>(ref bulletDataChanged, (EventHandler)Delegate.Remove(tempEventHandler, value), tempEventHandler) != tempEventHandler);
			}
		}

		/// <summary>
		/// Occurs when a setting has been modified.
		/// </summary>
		public event EventHandler<SettingsEventArgs> SettingsChanged
		{
			// Same retry loop as BulletDataChanged.
			add
			{
				EventHandler<SettingsEventArgs> tempEventHandler;

				do
				{
					tempEventHandler = settingsChanged;
				}
				while (Interlocked.CompareExchange<EventHandler<SettingsEventArgs>>(ref settingsChanged, (EventHandler<SettingsEventArgs>)Delegate.Combine(tempEventHandler, value), tempEventHandler) != tempEventHandler);
			}

			remove
			{
				EventHandler<SettingsEventArgs> tempEventHandler;

				do
				{
					tempEventHandler = settingsChanged;
				}
				while (Interlocked.CompareExchange<EventHandler<SettingsEventArgs>>(ref settingsChanged, (EventHandler<SettingsEventArgs>)Delegate.Remove(tempEventHandler, value), tempEventHandler) != tempEventHandler);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Determines whether the application settings should be serialized on the next pass.
		/// </summary>
		public bool SettingsDirty
		{
			get { return settingsDirty; }
			private set { settingsDirty = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new instance of the AppData class.
		/// </summary>
		public AppData()
		{
			Logger = null;
			Units = UnitType.English;
			ActiveBullets = new List<Bullet>();
			PageSettings = new Dictionary<string, object>();
			serializerInitialized = true;
			SettingsDirty = false;
		}

		#endregion

		#region Singleton

		/// <summary>
		/// Singleton method of acquiring settings and bullets.
		/// </summary>
		public static AppData Instance
		{
			get { return instance; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the filepath to the settings file.
		/// </summary>
		public string AppDataFilePath
		{
			get { return appDataFilePath; }
			private set { appDataFilePath = value; }
		}

		/// <summary>
		/// Gets the settings dictionary.
		/// </summary>
		[DataMember]
		public Dictionary<string, object> PageSettings
		{
			get { return pageSettings; }
			private set { pageSettings = value; }
		}

		/// <summary>
		/// Gets or sets the active bullet data collection.
		/// </summary>
		private List<Bullet> ActiveBullets
		{
			get { return activeBullets; }
			set { activeBullets = value; }
		}

		/// <summary>
		/// Gets the active bullet data collection.
		/// </summary>
		public IList<Bullet> ActiveBulletsReadOnly
		{
			// The read-only wrapper is not a copy, so it shows later changes to the list.
			get { return ActiveBullets.AsReadOnly(); }
		}

		/// <summary>
		/// Gets the currently selected bullet.
		/// </summary>
		public Bullet SelectedBullet
		{
			get { return selectedBullet; }
			private set { selectedBullet = value; }
		}

		/// <summary>
		/// Gets the Log instance.
		/// </summary>
		public Log Logger
		{
			get { return logger; }
			private set { logger = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initializes AppData from the given AppData instance.
		/// </summary>
		/// <param name="appData"></param>
		public void Initialize(AppData appData)
		{
			if (appData != null)
			{
				Units = appData.Units;

				// Bullets are cleared, never copied from the source. Page settings are merged:
				// keys in the source overwrite, other keys stay.
				ActiveBullets.Clear();

				foreach (string key in appData.PageSettings.Keys)
				{
					PageSettings[key] = appData.PageSettings[key];
				}
			}

			// Set even when appData is null, so a later failed Reload may retry again.
			serializerInitialized = true;
		}

		/// <summary>
		/// Reloads application data from the stored file.
		/// </summary>
		public void Reload()
		{
			DataContractSerializer ser = new DataContractSerializer(typeof(AppData));
			FieldInfo fi;
			
			try
			{
				using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly())
				using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream("AppData.xml", FileMode.Open, FileAccess.Read, FileShare.Read, isoStore))
				{
					try
					{
						AppDataFilePath = "AppData.xml";
						// Reads a non-public field of the stream to get the full path. If the
						// field is absent or the read throws, the path stays the relative file
						// name.
						fi = typeof(IsolatedStorageFileStream).GetField("m_FullPath", BindingFlags.NonPublic | BindingFlags.Instance);
						if (fi != null)
							AppDataFilePath = (string)fi.GetValue(fs);
					}
					catch (Exception)
					{
						AppDataFilePath = "AppData.xml";
					}

					try
					{
						XmlTextReader reader = new XmlTextReader(fs);
						// A null resolver means nothing the document references is fetched while
						// it is read.
						reader.XmlResolver = null;
						AppData tempAppData = ser.ReadObject(reader) as AppData;

						if (tempAppData != null)
						{
							Initialize(tempAppData);
							serializerInitialized = true;
						}
					}
					catch (Exception)
					{
						// Fallback: rewind, rename every "Model" to "FtsModel" in the raw text and
						// parse again. The replacement is plain text, so it hits every occurrence
						// in the document.
						fs.Position = 0;
						StreamReader reader = new StreamReader(fs);

						string xmlContent = reader.ReadToEnd();
						xmlContent = xmlContent.Replace("Model", "FtsModel");
						// The text is encoded and read back with the same Unicode encoding, so it
						// round-trips unchanged.
						byte[] byteContent = Encoding.Unicode.GetBytes(xmlContent);

						using (MemoryStream memStream = new MemoryStream(byteContent))
						{
							StreamReader memReader = new StreamReader(memStream, Encoding.Unicode);
							XmlTextReader xmlReader = new XmlTextReader(memReader);
							xmlReader.XmlResolver = null;
							AppData tempAppData = ser.ReadObject(xmlReader) as AppData;

							if (tempAppData != null)
							{
								Initialize(tempAppData);
								serializerInitialized = true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// Reached when the file is missing or both parses fail. The file is replaced by
				// the backup from the last Save and read once more. A second failure leaves the
				// current values as they are.
				IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

				if (isoStore.FileExists("AppData.xml"))
				{
					isoStore.DeleteFile("AppData.xml");
				}

				if (isoStore.FileExists("AppData.old"))
				{
					isoStore.MoveFile("AppData.old", "AppData.xml");
				}

				isoStore.Close();

				if (serializerInitialized)
				{
					serializerInitialized = false;
					Reload();
				}
			}
		}

		/// <summary>
		/// Saves the current application settings data.
		/// </summary>
		public void Save()
		{
			DataContractSerializer ser = new DataContractSerializer(typeof(AppData));
			IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

			// Save keeps one backup. The old one is deleted first so the move has a free target
			// name.
			if (isoStore.FileExists("AppData.old"))
			{
				isoStore.DeleteFile("AppData.old");
			}

			if (isoStore.FileExists("AppData.xml"))
			{
				isoStore.MoveFile("AppData.xml", "AppData.old");
			}

			using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream("AppData.xml", FileMode.Create, FileAccess.ReadWrite, FileShare.Read, isoStore))
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				{
					settings.Indent = true;
					settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
					settings.Encoding = Encoding.Unicode;
					settings.CloseOutput = true;
				}

				XmlWriter writer = XmlWriter.Create(fs, settings);

				ser.WriteObject(writer, this);
				// The writer is never disposed, so it must be flushed before the stream closes.
				writer.Flush();
			}

			isoStore.Close();
			// Cleared only after a complete write. An exception leaves the settings marked dirty.
			SettingsDirty = false;
		}

		/// <summary>
		/// Gets the value of a setting that belongs to the application and has no associated page.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public object GetAppSetting(string key)
		{
			return GetSetting(Constants.AppSettingsContext, key);
		}

		/// <summary>
		/// Returns all application data settings keys.
		/// </summary>
		/// <returns></returns>
		public string[] GetAppSettingKeys()
		{
			return GetSettingKeys(Constants.AppSettingsContext);
		}

		/// <summary>
		/// Removes an active bullet from this instance.
		/// </summary>
		/// <param name="bullet"></param>
		public void RemoveBullet(Bullet bullet)
		{
			ActiveBullets.Remove(bullet);
		}

		/// <summary>
		/// Adds the given bullet to the active bullets list.
		/// </summary>
		/// <param name="bullet"></param>
		public void AddBullet(Bullet bullet)
		{
			ActiveBullets.Add(bullet);
		}

		/// <summary>
		/// Clears the active bullets list.
		/// </summary>
		public void ClearBullets()
		{
			ActiveBullets.Clear();
		}

		/// <summary>
		/// Changes the currently selected iteration.
		/// </summary>
		public void ChangeBullet(bool needCalculation)
		{
			if (SelectedBullet != null)
			{
				if (needCalculation)
				{
					SelectedBullet.CalculateTrajectory();
				}

				// Nothing happens without a selected bullet. The event is raised even when no
				// recalculation was asked for.
				if (bulletDataChanged != null)
				{
					bulletDataChanged(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Sets the iteration property pointer to the given instance.
		/// </summary>
		/// <param name="bullet"></param>
		public void SetSelectedBullet(Bullet bullet)
		{
			SelectedBullet = bullet;
		}

		/// <summary>
		/// Sets the specified setting.
		/// </summary>
		/// <param name="contextName"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void SetSetting(string contextName, string key, object value)
		{
			// Settings live in one flat dictionary under "context-key". For example, context
			// "Main" and key "Units" are stored as "Main-Units".
			string keyName = contextName + "-" + key;

			// Only a new or changed value marks the settings dirty and raises SettingsChanged. The
			// static Equals accepts null on either side.
			if (!PageSettings.ContainsKey(keyName) || !Equals(PageSettings[keyName], value))
			{
				PageSettings[keyName] = value;
				SettingsDirty = true;

				if (settingsChanged != null)
				{
					settingsChanged(this, new SettingsEventArgs() { ContextName = contextName, Key = key, Value = value });
				}
			}
		}

		/// <summary>
		/// Removes the specified setting.
		/// </summary>
		/// <param name="contextName"></param>
		/// <param name="key"></param>
		public void RemoveSetting(string contextName, string key)
		{
			string keyName = contextName + "-" + key;

			// Marks dirty even if the key was absent, and raises no event.
			PageSettings.Remove(keyName);
			SettingsDirty = true;
		}

		/// <summary>
		/// Sets the specified Log instance.
		/// </summary>
		/// <param name="logger"></param>
		public void SetLogger(Log logger)
		{
			Logger = logger;
		}

		/// <summary>
		/// Gets the requested setting.
		/// </summary>
		/// <param name="contextName"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public object GetSetting(string contextName, string key)
		{
			object result;
			string keyName = contextName + "-" + key;

			if (Logger != null)
			{
				Logger.LogMessage("DEBUG: Getting setting \"" + contextName + "/" + key + "\"", LogTypes.Information);
			}

			// A missing key and a stored null both return null.
			if (PageSettings.ContainsKey(keyName))
			{
				result = PageSettings[keyName];
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Gets the setting keys for the given setting context.
		/// </summary>
		/// <param name="contextName"></param>
		/// <returns></returns>
		public string[] GetSettingKeys(string contextName)
		{
			List<string> keyNames = new List<string>();

			foreach (string key in PageSettings.Keys)
			{
				// A null context yields an empty array. The prefix is stripped, so "Main-Units"
				// with context "Main" gives "Units".
				if (contextName != null && key.StartsWith(contextName + "-", StringComparison.Ordinal))
				{
					string keyName = key.Substring(contextName.Length + 1);
					keyNames.Add(keyName);
				}
			}

			return keyNames.ToArray();
		}

		#endregion
	}
}
