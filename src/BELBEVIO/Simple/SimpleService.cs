/*
 * The service itself. Program hands it a worker and calls Start, which passes the service to the
 * service manager (on Windows the SCM, under Mono mono-service). OnStart runs the worker's Init and
 * then its Run on a thread of its own; OnStop calls Cleanup and waits for Run to return. WriteLog
 * appends one time-stamped line to a plain text log beside the executable.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace BELBEVIO.Simple
{
	/// <summary>
	/// Windows service that drives one ISimpleServiceWorker through its
	/// init, run and cleanup cycle.
	/// </summary>
	class SimpleService : ServiceBase
	{
		#region Construction
		/// <summary>
		/// Default constructor. Names the service as the installer does.
		/// </summary>
		public SimpleService()
		{
			ServiceName = SimpleServiceInstaller.ServiceName;
		}
		#endregion Construction

		#region Properties
		/// <summary>
		/// Gets or sets the worker that the service runs.
		/// </summary>
		public static ISimpleServiceWorker Worker { get; set; }
		#endregion Properties

		#region Methods
		/// <summary>
		/// Hands a new service to the service manager, which starts it.
		/// </summary>
		/// <param name="args">The program's command line.</param>
		public static void Start(string[] args)
		{
			ServiceBase.Run(new SimpleService());
		}

		/// <summary>
		/// Appends a time-stamped line to the service's log file.
		/// </summary>
		/// <param name="message">The text to log.</param>
		public static void WriteLog(string message)
		{
			File.AppendAllText(m_logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
		}

		/// <summary>
		/// Sets the worker up and starts its run thread.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			Worker.Init();
			m_runThread = new Thread(Worker.Run);
			m_runThread.Start();
		}

		/// <summary>
		/// Tells the worker to stop and waits until its run returns.
		/// </summary>
		protected override void OnStop()
		{
			Worker.Cleanup();
			m_runThread.Join();
		}
		#endregion Methods

		#region Member Variables
		/// <summary>
		/// The log file: the executable's path with the extension .log
		/// </summary>
		private static string m_logPath = Path.ChangeExtension(typeof(SimpleService).Assembly.Location, ".log");

		/// <summary>
		/// The thread that runs the worker's Run method
		/// </summary>
		private Thread m_runThread;
		#endregion Member Variables
	}
}
