/*
 * A top-level GTK window that sets its title, size and position when constructed and ends the
 * application's main loop when closed.
 */
using Gtk;

public class MainWindow: Gtk.Window
{	
	public MainWindow (): base (Gtk.WindowType.Toplevel)
	{
		Build ();
	}

	protected void OnDeleteEvent (object sender, DeleteEventArgs a)
	{
		Application.Quit ();
		// Marks the delete event handled, so GTK does not destroy the window itself.
		a.RetVal = true;
	}

	protected virtual void Build ()
	{
		Stetic.Gui.Initialize (this);
		// Widget MainWindow
		this.Name = "MainWindow";
		this.Title = Mono.Unix.Catalog.GetString ("MainWindow");
		this.WindowPosition = Gtk.WindowPosition.CenterOnParent;
		if ((this.Child != null)) {
			this.Child.ShowAll ();
		}
		this.DefaultWidth = 400;
		this.DefaultHeight = 300;
		this.Show ();
		this.DeleteEvent += new Gtk.DeleteEventHandler (this.OnDeleteEvent);
	}
}
