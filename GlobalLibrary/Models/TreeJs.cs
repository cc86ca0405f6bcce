/*
 * Node and state shapes serialised for a jsTree tree. Children is a bool flag, not a list of
 * nodes.
 */
namespace GlobalLibrary.Models
{
    /// <summary>Узел дерева jsTree</summary>
    public class TreeJs
    {
        public string Id { get; set; }

        public string Parent { get; set; }

        public string Text { get; set; }

        public string Type { get; set; }

        public TreeJsState State { get; set; }

        public bool Children { get; set; }
    }

    public class TreeJsState
    {
        public bool Opened { get; set; }
    }
}
