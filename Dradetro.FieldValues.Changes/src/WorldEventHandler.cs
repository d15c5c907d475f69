/*
 * Declares the handler signature for events that pass a sender and an ObjectEventArgs payload.
 */
namespace Dradetro.FieldValues.Changes
{
    public delegate void WorldEventHandler(object sender, ObjectEventArgs args);
}
