/*
 * Declares a change-tracking set of field values addressed by name or index, exposing old values,
 * the current values as a non-generic list, and the changes with their count.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    public interface IState : IFieldValues, IChangeable
    {
        bool IsChanged(string fieldName);
        bool IsChanged(int fieldIndex);
        T GetOld<T>(string fieldName);
        T GetOld<T>(int fieldIndex);
        IList GetValues();

        IEnumerable<IStateChange> GetChanges();
        int CountChanges();
    }
}
