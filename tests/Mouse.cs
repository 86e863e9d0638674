using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

static class Mouse
{
	/// <summary>
	/// Calls a control's or tool strip item's protected mouse handler, as WinForms does for a
	/// mouse message.
	/// </summary>
	public static void Send(object target, string handler, MouseButtons button, Point p)
	{
		target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(target, new object[] { new MouseEventArgs(button, 1, p.X, p.Y, 0) });
	}
}
