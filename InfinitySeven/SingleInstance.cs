using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using System.Windows;
using InfinitySeven.Properties;

namespace InfinitySeven
{
    /// <summary>
    /// The first process holds a named mutex and waits on a named event. Each later process writes
    /// its command line into a shared memory-mapped file, signals the event and exits.
    /// </summary>
    public static class SingleInstance
    {
        /// <summary>
        /// The mutex is kept in a static field so it stays referenced while the process runs. If it
        /// were collected, its handle would close and a later start would see no running instance.
        /// </summary>
        private static Mutex mutex;

        // Must declare a Dispatcher delegate in order to invoke code on the GUI thread.
        private delegate void DispatcherInvoker();

        private static DispatcherInvoker d;

        internal static void Create(string applicationName, Application application)
        {
            bool createdNew;
            // Only the event name includes the machine name. The mutex is named by applicationName
            // alone.
            string pipeName = Environment.MachineName + "-" + applicationName;
            mutex = new Mutex(true, applicationName, out createdNew);
            // createdNew is false when another process already created the mutex, so this process
            // is a second instance.
            if (!createdNew)
            {
                // log that this second instance is being shut down
                var app = (App)application;
                app.Logger.LogMessage(Resources.AppSecondInstance_NT, InfinityCommon.LogTypes.Warning);

                // Notify other instance reset window
                using (var eventWaitHandle = EventWaitHandle.OpenExisting(pipeName))
                {
                    // pass command line to 1st instance
                    var args = Environment.GetCommandLineArgs();
                    var sb = new StringBuilder();
                    foreach (var arg in args)
                    {
                        sb.AppendLine(arg);
                    }
                    var argsToSend = sb.ToString();

                    using (var mmf = MemoryMappedFile.CreateOrOpen("SierraPipeFile", argsToSend.Length))
                    {
                        using (var mmfs = mmf.CreateViewStream())
                        {
                            var writer = new StreamWriter(mmfs);
                            writer.Write(argsToSend);
                            writer.Flush();
                            // The event is signalled only after Flush, so the text is in the
                            // shared view before the first instance reads it.
                            eventWaitHandle.Set();

                            // wait half second to let other app start and read file into memory
                            Thread.Sleep(500);
                        }
                    }
                }
                // The process exits here, before this second instance shows any window.
                Environment.Exit(0);
            }
            else
            {
                using (var wait = new EventWaitHandle(false, EventResetMode.AutoReset, pipeName))
                {
                    // A timeout of -1 waits forever. Passing false for executeOnlyOnce re-arms the
                    // wait, so the callback runs for every later start. AutoReset means each Set
                    // wakes a single wait.
                    ThreadPool.RegisterWaitForSingleObject(wait, WaitOrTimerCallback, application, -1, false);
                }
            }
        }

        /// <summary>
        /// This runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private static void WaitOrTimerCallback(object state, bool timedOut)
        {
            var application = (Application)state;
            try
            {
                // filetype is NoPersist, so don't worry about overwriting this one like it is a tempfile

                // this function is called when another instance of the application is started. The data is in the memory mapped file shared with all running instances

                using (var mmf = MemoryMappedFile.OpenExisting("SierraPipeFile"))
                {
                    using (var mfs = mmf.CreateViewStream())
                    {
                        var reader = new StreamReader(mfs);
                        var arguments = new System.Collections.Generic.List<string>();
                        // The loop reads at least one line before it tests for the end of the
                        // stream.
                        do
                        {
                            var line = reader.ReadLine();
                            if (line != null)
                            {
                                // The view can be longer than the text written, and the unwritten
                                // rest reads as null characters. These are stripped, and blank
                                // lines are dropped.
                                var arg = line.Replace("\0", String.Empty).Trim();
                                if (arg.Length > 0)
                                    arguments.Add(arg);
                            }

                        } while (reader.EndOfStream == false);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // If file not found, don't care, we didn't pass any command line args
            }

            // Restore and Activate the main window in the first instance.  
            // Must use .BeginInvoke so that we are invoking the method on the main application GUI thread.
            application.Dispatcher.BeginInvoke(new DispatcherInvoker(() => Application.Current.MainWindow.Activate()));
        }

    }
}
