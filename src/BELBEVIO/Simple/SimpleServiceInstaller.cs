/*
 * Registers the signature pad process as a Windows service when installutil loads this assembly.
 * The RunInstaller attribute makes installutil construct this class, and the constructor adds a
 * process installer and a service installer to the Installers collection. The process installer
 * sets the account, and the service installer sets the start mode, the names and the description.
 * Both names and the description come from static fields that are read once, on first use of the
 * class, from the service's own assembly, which installutil loads and the service runs from.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace BELBEVIO.Simple
{
	/// <summary>
	/// Installer class for our service. This is automatically run when using
	/// installutil to install the service. Installutil is part of the .NET 
	/// framework, and works in a similar way to how services are installed and
	/// uninstalled using sc.exe in command prompt, or the magnificently 
	/// disgusting Visual Studio installer project.
	/// <para/>
	/// All we are doing here is telling the system what to call our service,
	/// where to find it, and how to start it. It installs itself, then
	/// configures the service with the name of the service's executable
	/// (ServiceName), using a local system account, and a start type of
	/// 'automatic'.
	/// </summary>
	[RunInstaller(true)]
	public class SimpleServiceInstaller : Installer
	{
		#region Construction
		/// <summary>
		/// Default constructor. Sets up local member variables and installs
		/// the process installer and service installer
		/// </summary>
		public SimpleServiceInstaller()
		{
			// LocalSystem needs no user name or password, so installing does not prompt for
			// credentials.
			m_processInstaller = new ServiceProcessInstaller()
			{
				Account = ServiceAccount.LocalSystem
			};
			Installers.Add(m_processInstaller);

			// The service name and the display name are the same string. The description holds the
			// executable path rather than prose, so the services console shows where the binary
			// lives.
			m_serviceInstaller = new ServiceInstaller()
			{
				StartType = ServiceStartMode.Automatic,
				ServiceName = ServiceName,
				DisplayName = ServiceName,
				Description = ServicePath
			};
			Installers.Add(m_serviceInstaller);
		}
		#endregion Construction

		#region Properties
		/// <summary>
		/// Gets the name of the service. This is used as the display
		/// name in the task manager, and to connect the installer
		/// to the service when the service has been successfully 
		/// initialized.
		/// </summary>
		/// <returns>
		/// The name of the service's executable, without its extension.
		/// </returns>
		public static string ServiceName
		{
			// The static field is set once per process, so every instance and every call sees the
			// same value.
			get { return m_serviceName; }
		}

		/// <summary>
		/// Gets the Path of the service. This is used as the description name
		/// in the services management console.
		/// </summary>
		/// <returns>
		/// The location of the service's assembly.
		/// </returns>
		public static string ServicePath
		{
			get { return m_servicePath; }
		}
		#endregion Properties

		#region Member Variables
		/// <summary>
		/// The name of the service. Set to the name of the executable
		/// that runs as the service
		/// </summary>
		private static string m_serviceName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);

		/// <summary>
		/// The path of the service. Set to the location of the assembly
		/// that runs as the service
		/// </summary>
		private static string m_servicePath = Assembly.GetExecutingAssembly().Location;

		/// <summary>
		/// Service and serviceProcess installers. Used to set the 
		/// security and start type of the service, and the name used 
		/// to start the service 
		/// </summary>
		private ServiceInstaller m_serviceInstaller;
		private ServiceProcessInstaller m_processInstaller;
		#endregion Member Variables
	}
}
