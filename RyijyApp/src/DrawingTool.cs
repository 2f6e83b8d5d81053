using System.Windows.Forms;

namespace RyijyApp
{
	// Basically just a shell for eventhandlers. But it also unifies the events
	// and handlers that would otherwise be easier to connect and disconnect
	// separately.
	class DrawingTool
	{
		public Cursor Cursor
		{
			get { return cursor; }
			set { cursor = value; }
		}

		public event MouseEventHandler OnClicked;
		public void Clicked(object o, MouseEventArgs args)
		{
			if (OnClicked != null)
				OnClicked(o, args);
		}

		public event MouseEventHandler OnMoved;
		public void Moved(object o, MouseEventArgs args)
		{
			if (!active)
				return;
			if (OnMoved != null)
				OnMoved(o, args);
		}

		public event MouseEventHandler OnDown;
		public void Down(object o, MouseEventArgs args)
		{
			// Moves are forwarded only between Down and Up, so hovering without a pressed button
			// does nothing.
			active = true;
			Control control = o as Control;
			// Releasing the automatic mouse capture lets other controls receive the drag events.
			if (control != null)
                control.Capture = false;

			if (OnDown != null)
                OnDown(o, args);
		}

		public event MouseEventHandler OnUp;
		public void Up(object o, MouseEventArgs args)
		{
			Control control = o as Control;
			if (active && control != null)
				control.Capture = false;

			if (OnUp != null)
                OnUp(o, args);

			// Cleared after OnUp, so handlers still see the tool as active during the release.
			active = false;
		}

		private Cursor cursor;
		private bool active = false;
	}
}
