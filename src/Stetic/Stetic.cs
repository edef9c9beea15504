/*
 * Minimal support for generated GUI code: Initialize only records a one-time flag, and action
 * group lookups by type or by name always return null.
 */
namespace Stetic {
	using System;

	internal class Gui {
		private static bool initialized;
		
		public Gui ()
		{
		}
		
		internal static void Initialize (Gtk.Widget iconRenderer)
		{
			if (!initialized) {
				initialized = true;
			}
		}
	}

	// Action groups class
	
	internal class ActionGroups
	{
		public ActionGroups ()
		{
		}
		
		public static Gtk.ActionGroup GetActionGroup (Type type)
		{
			return GetActionGroup (type.FullName);
		}
		
		public static Gtk.ActionGroup GetActionGroup (string name)
		{
			return null;
		}
	}
}
