/*
 * Appends timestamped, severity-tagged lines to a log file under the user's local application data
 * folder, keeping the file below a byte-size cap. The constructor opens a shared stream positioned
 * at the end and seeds currentSize from the existing file's length. LogMessage filters by severity
 * flags, trims the oldest whole lines into a temporary file when the next line would exceed the
 * cap, then writes and flushes. Clear deletes and recreates the file with currentSize reset to
 * zero, and Dispose releases the stream.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Reflection;
using InfinityCommon;

namespace InfinityCommon
{
	public class Log : IDisposable
	{
		public const Environment.SpecialFolder LogFolder = Environment.SpecialFolder.LocalApplicationData;
		public const string LogLevelKey = "LogLevel";
		/// <summary>
		/// Default cap in bytes for the parameterless constructor; it is compared against UTF-8
		/// byte counts.
		/// </summary>
		public const int MinLogSize = 40960;
		private readonly object lockObject = null;
		/// <summary>
		/// Byte length of the log file as tracked by this instance, seeded from the existing file
		/// and adjusted after each trim and write.
		/// </summary>
		private long currentSize;
		private FileStream stream;
		private string fileName;
		private LogLevel logLevels;
		private long maximumSize;
		public Log() : this("Infinity.Log", MinLogSize, LogLevel.Unexpected) { }
		public Log(string fileName, int maximumSize, LogLevel logLevels)
		{
			this.lockObject = new object();
			// The folder name is the calling assembly's company attribute with a fixed suffix
			// appended.
			string folderName = ((AssemblyCompanyAttribute) Attribute.GetCustomAttribute(Assembly.GetCallingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company + "·Sierra";
			if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(LogFolder), folderName)))
			{
				Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(LogFolder), folderName));
			}
			this.FileName = Path.Combine(Environment.GetFolderPath(LogFolder), folderName, fileName);
			this.MaximumSize = maximumSize;
			this.LogLevels = logLevels;
			lock (this.lockObject)
			{
				if (File.Exists(this.FileName))
				{
					this.currentSize = new FileInfo(this.FileName).Length;
				}
				try
				{
					// ReadWrite sharing allows other handles on the file; if opening fails the
					// stream stays null and LogMessage writes nothing.
					this.stream = File.Open(this.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
					this.stream.Seek(0, SeekOrigin.End);
				}
				catch
				{
					this.stream = null;
				}
			}
		}

		public string FileName
		{
			get
			{
				return this.fileName;
			}
			private set
			{
				this.fileName = value;
			}
		}

		public LogLevel LogLevels
		{
			get
			{
				return this.logLevels;
			}
			private set
			{
				this.logLevels = value;
			}
		}

		public long MaximumSize
		{
			get
			{
				return this.maximumSize;
			}
			private set
			{
				this.maximumSize = value;
			}
		}

		public void Clear()
		{
			lock (this.lockObject)
			{
				if (this.stream != null)
				{
					this.stream.Close();
				}
				if (File.Exists(this.FileName))
				{
					File.Delete(this.FileName);
				}
				this.currentSize = 0;
				this.stream = File.Open(this.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void LogMessage(string message, LogTypes severity)
		{
			if (this.stream != null)
			{
				// Severity and enabled levels are compared as bit flags; a message is dropped when
				// they share no bit.
				if (((int)severity & (int)this.LogLevels) == 0)
				{
					return;
				}
				// A CRLF is prefixed only when the file already has content, so each entry starts
				// on its own line and the file has no leading blank line.
				string line = string.Format(CultureInfo.InvariantCulture, "{0}[{1}] {2} {3}", this.currentSize > 0 ? "\r\n" : string.Empty, severity.ToString(), DateTime.Now.ToString(), message);
				lock (this.lockObject)
				{
					// The size test adds the line's UTF-8 length and that of a fixed marker text
					// to currentSize; exceeding the cap drops bytes from the front of the file.
					if (this.currentSize + Encoding.UTF8.GetBytes(line).Length + Encoding.UTF8.GetBytes("[Overwrote Log File]\r\n").Length > this.MaximumSize)
					{
						// Example with cap 1000: a 100-byte line trims 250; a 300-byte line trims
						// 600; a 600-byte line gives 1200, which reaches the cap, so it trims 600;
						// a 1200-byte line throws.
						long trimLength = this.MaximumSize / 4;
						if (trimLength < Encoding.UTF8.GetBytes(line).Length)
						{
							trimLength = Encoding.UTF8.GetBytes(line).Length * 2;
						}
						if (trimLength >= this.MaximumSize)
						{
							if (Encoding.UTF8.GetBytes(line).Length > this.MaximumSize)
							{
								throw new SierraException("Log was too small to hold line being written");
							}
							trimLength = Encoding.UTF8.GetBytes(line).Length;
						}
						// Scan forward from the trim point in 2 KB blocks for the next newline, so
						// trimLength ends just past it and the cut falls on a line boundary.
						this.stream.Seek(trimLength, SeekOrigin.Begin);
						byte[] buffer = new byte[2048];
						bool found = false;
						int bytesRead = this.stream.Read(buffer, 0, 2048);
						while (bytesRead > 0)
						{
							for (int index = 0; index < bytesRead; index++)
							{
								if (buffer[index] == '\n')
								{
									found = true;
									trimLength += index + 1;
									break;
								}
							}
							if (found)
							{
								break;
							}
							trimLength += bytesRead;
							bytesRead = this.stream.Read(buffer, 0, 2048);
						}
						// With no newline found, trimLength has run to the end of the file and the
						// stream sits there, so nothing is copied and the file ends up empty.
						if (found)
						{
							this.stream.Seek(trimLength, SeekOrigin.Begin);
						}
						// The tail is copied to a sibling .temp file that replaces the original;
						// the stream is reopened at its end and currentSize drops by the trimmed
						// bytes.
						FileStream tempStream = File.Open(this.FileName + ".temp", FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
						try
						{
							bytesRead = this.stream.Read(buffer, 0, 2048);
							while (bytesRead > 0)
							{
								tempStream.Write(buffer, 0, bytesRead);
								bytesRead = this.stream.Read(buffer, 0, 2048);
							}
						}
						finally
						{
							if (tempStream != null)
							{
								tempStream.Dispose();
							}
						}

						this.stream.Close();
						File.Delete(this.FileName);
						File.Move(this.FileName + ".temp", this.FileName);
						this.stream = File.Open(this.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
						this.stream.Seek(0, SeekOrigin.End);
						this.currentSize -= trimLength;
					}
					byte[] bytes = Encoding.UTF8.GetBytes(line);
					this.stream.Write(bytes, 0, bytes.Length);
					this.stream.Flush();
					this.currentSize += bytes.Length;
				}
			}
		}

		/// <summary>
		/// Only managed cleanup is done: the stream is disposed and nulled so later LogMessage
		/// calls skip writing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.stream != null)
				{
					this.stream.Dispose();
					this.stream = null;
				}
			}
		}
	}
}
