// Stand-in for SRDebugger (a third-party Unity asset, not here): the debug panel, which hosts the
// game's options (SROptions, the options class SRDebugger compiles with the game). Only the members
// the game calls are here, and the panel's reading of the options: when it opens, and whenever the
// options raise PropertyChanged while it is open, it reads each option through reflection as its
// Options tab shows it (a public property with a getter is a control, whose getter runs at each
// refresh).
using System;
using System.Collections.Generic;
using System.Reflection;

public delegate void SROptionsPropertyChanged(object sender, string propertyName);

public static class SRDebug
{
	public static readonly SRF.DebugPanel Instance = new SRF.DebugPanel();
}

namespace SRF
{
	public class DebugPanel
	{
		object options;

		public bool IsDebugPanelVisible { get; private set; }

		/// <summary>
		/// What each option's control shows, by property name, as the panel last read it.
		/// </summary>
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		/// <summary>
		/// Opens the panel (the stand-in asks for no entry code).
		/// </summary>
		public void ShowDebugPanel(bool requireEntryCode = true)
		{
			IsDebugPanelVisible = true;
			if (options == null)
			{
				Type type = Type.GetType("SROptions, Assembly-CSharp");
				options = type.GetProperty("Current").GetValue(null);
				type.GetEvent("PropertyChanged").AddEventHandler(options, new SROptionsPropertyChanged((sender, name) => Refresh()));
			}
			Refresh();
		}

		public void HideDebugPanel()
		{
			IsDebugPanelVisible = false;
		}

		void Refresh()
		{
			if (!IsDebugPanelVisible)
			{
				return;
			}
			foreach (PropertyInfo property in options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.GetGetMethod() != null)
				{
					Values[property.Name] = property.GetValue(options);
				}
			}
		}
	}
}
