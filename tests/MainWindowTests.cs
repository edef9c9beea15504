using Gtk;
using NUnit.Framework;

namespace OpenupdateExtLoad.Tests
{
	[TestFixture]
	public class MainWindowTests
	{
		[Test]
		public void OpensTitledWindowAndQuitsOnDelete ()
		{
			Application.Init ();
			MainWindow win = new MainWindow ();
			Assert.IsTrue (win.Visible);
			Assert.AreEqual ("MainWindow", win.Title);

			bool handled = false, timedOut = false;
			GLib.Idle.Add (delegate {
				handled = win.ProcessEvent (Gdk.EventHelper.New (Gdk.EventType.Delete));
				return false;
			});
			// Ends the loop if the delete event does not, so that the test fails instead of hanging.
			GLib.Timeout.Add (10000, delegate {
				timedOut = true;
				Application.Quit ();
				return false;
			});
			Application.Run ();
			Assert.IsTrue (handled);
			Assert.IsFalse (timedOut);
			win.Destroy ();
		}
	}
}
