/*
 * Supplies one shared drag callback; the private constructor leaves the static x as its only
 * instance.
 */
namespace Autodesk.Inventor.WebBrowser
{
	internal class InvDisabledDragHandler : IDragCallback
	{
		private InvDisabledDragHandler()
		{
		}

		static public InvDisabledDragHandler x { get { return _x; } }
		private static InvDisabledDragHandler _x = new InvDisabledDragHandler();

		public bool OnDragEnter() { return true; } // Disable drag and drop for now
		public void OnDraggableRegionsChanged() {}
	}
}
