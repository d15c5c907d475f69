/*
 * Plain carrier pairing a name with an optional index and an optional numeric value.
 */
using System;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Config
{
    public class VariableValue
    {
        public string Name { get; set; }

        public int? Index { get; set; }

        public double? Value { get; set; }
    }
}
