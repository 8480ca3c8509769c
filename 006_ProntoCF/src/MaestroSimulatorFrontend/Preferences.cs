/*
 * Holds the frontend's settings with their defaults: an empty install directory, zoom 50, product
 * "TSU9600", and six features already listed to be disabled. The feature lists grow only through
 * AddEnable and AddDisable, and each property read returns a new string array copied from them.
 */
using System.Collections;

namespace MaestroSimulatorFrontend
{
	class Preferences
	{
		public string GuestInstallDir
		{
			get { return guestInstallDir; }
			set { guestInstallDir = value; }
		}

		public bool GuestShowConsole
		{
			get { return guestShowConsole; }
			set { guestShowConsole = value; }
		}

		public int Zoom
		{
			get { return zoom; }
			set { zoom = value; }
		}

		public bool FullScreen
		{
			get { return fullScreen; }
			set { fullScreen = value; }
		}

		public string[] EnableArgs
		{
			// ToArray builds a fresh array, so changing it leaves the stored list untouched.
			get { return (string[]) enableArgs.ToArray(typeof(string)); }
		}

		public string[] DisableArgs
		{
			get { return (string[]) disableArgs.ToArray(typeof(string)); }
		}

		public string CFFile
		{
			get { return cfFile; }
			set { cfFile = value; }
		}

		public string UserConfPath
		{
			get { return userConfPath; }
			set { userConfPath = value; }
		}

		public string Product
		{
			get { return productName; }
			set
			{
				// A configuration file name is reduced to its product name, so
				// "product-TSU9600.conf" stores "TSU9600"; other values are stored as given.
				if (value.StartsWith("product-") && value.EndsWith(".conf"))
				{
					string v = value.Substring("product-".Length);
					string p = v.Substring(0, v.Length - ".conf".Length);
					productName = p;
				}
				else
				{
					productName = value;
				}
			}
		}

		public void AddEnable(string featureName)
		{
			enableArgs.Add(featureName);
		}

		public void AddDisable(string featureName)
		{
			disableArgs.Add(featureName);
		}

		private string guestInstallDir = "";
		private bool guestShowConsole;
		private int zoom = 50;
		private bool fullScreen;
		private ArrayList enableArgs = new ArrayList();
		private ArrayList disableArgs = new ArrayList();
		private string cfFile;
		private string userConfPath;
		private string productName = "TSU9600";

		/// <summary>
		/// AddEnable does not remove a name from this list, so a feature can end up in both lists.
		/// </summary>
		public Preferences()
		{
			disableArgs.Add("dispatcher");
			disableArgs.Add("dns");
			disableArgs.Add("ssdpdiscovery");
			disableArgs.Add("tcpsocket");
			disableArgs.Add("wificheck");
			disableArgs.Add("wificontrol");
		}
	}
}
