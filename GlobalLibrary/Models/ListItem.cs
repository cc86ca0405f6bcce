/*
 * A generic value-and-text pair with a selected flag for drop-down lists. The two-argument
 * constructor leaves it unselected.
 */
namespace GlobalLibrary.Models
{
    /// <summary>Элемент выпадающего списка</summary>
    public class ListItem<T>
    {
        public ListItem()
        {
        }

        public ListItem(T id, string text) : this(id, text, false)
        {
        }

        public ListItem(T id, string text, bool select)
        {
            Id = id;
            Text = text;
            Select = select;
        }

        public T Id { get; set; }

        public string Text { get; set; }

        public bool Select { get; set; }
    }
}
