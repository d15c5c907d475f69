/*
 * A plain data item for ComboWithCheckboxes: a titled, selectable entry with an id.
 */
namespace Dradetro.WPF.UI.Controls
{
    public class ComboWithCheckboxItem
    {
        public string Title { get; set; }
        public bool IsSelected { get; set; }
        public int Id { get; set; }
    }
}
