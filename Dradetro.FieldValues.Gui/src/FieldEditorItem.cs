/*
 * Specialises FieldEditor for use inside a FieldsEditor. It lays out as a list and answers
 * reference lookups by asking that owner with this editor's field name, so Field must be set
 * before either lookup runs.
 */
using System.Collections.Generic;
using System.Collections;

namespace Dradetro.FieldValues.Gui
{
    public class FieldEditorItem : FieldEditor
    {
        private FieldsEditor _fieldsEditor;


        public FieldEditorItem(FieldsEditor fieldsEditor)
        {
            this.InitializeComponent();
            _fieldsEditor = fieldsEditor;
            this.LayoutView = LayoutView.List;
        }

        protected override IEnumerable<string> GetReferenceFieldNames()
        {
            return _fieldsEditor.GetReferenceFieldNames(this.Field.Name);
        }

        protected override IEnumerable GetReferenceSelection()
        {
            return _fieldsEditor.GetReferenceSelection(this.Field.Name);
        }
    }
}
