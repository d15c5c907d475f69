/*
 * Declares the callback signature used to report progress, taking the sender and a
 * ProgressChangedEventArgs.
 */
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using System.ComponentModel;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs args);
}
