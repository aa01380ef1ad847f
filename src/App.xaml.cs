/*
 * Resolves assemblies the runtime cannot find by loading their bytes from the application's
 * Properties.Resources; the handler is registered in the App constructor, before any such assembly
 * is requested.
 */
namespace Pulse.RFID
{
	using System;
	using System.Linq;
	using System.Windows;
	using System.Reflection;
	using System.Resources;

	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public App()
		{
			AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainAssemblyResolve;
		}

		private Assembly OnCurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Keeps the simple name before the first comma, so "Foo.Bar, Version=..." gives
			// "Foo.Bar", which then becomes the resource key "Foo_Bar".
			string resourceName = args.Name.Contains(',') ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");

			resourceName = resourceName.Replace(".", "_");

			if (resourceName.EndsWith("_resources"))
			{
				return null;
			}

			ResourceManager rm = new ResourceManager(GetType().Namespace + ".Properties.Resources", Assembly.GetExecutingAssembly());

			byte[] assemblyBytes = (byte[])rm.GetObject(resourceName);
			return assemblyBytes == null ? null : Assembly.Load(assemblyBytes);
		}
	}
}
