/*
 * Handler type of EventNexus.UndoActionExecuting, passed only that event's arguments.
 */
namespace DevExpress.ZenmeRix.Undo
{
	public delegate void UndoRedoActionExecutingEventHandler(UndoRedoActionExecutingEventArgs ea);
}
