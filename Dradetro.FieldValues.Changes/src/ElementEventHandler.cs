/*
 * Defines the handler signature for the world's element events, such as ElementCreated and
 * ElementChanged.
 */
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes {
	public delegate void ElementEventHandler (object sender, ElementEventArgs args);
}
