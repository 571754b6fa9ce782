using System.Drawing;

namespace CGraph
{
    /// <summary>
    /// A colour and a size of something the graph draws; raises PropertyChanged when either changes.
    /// </summary>
    public class DisplayItem
    {
        private Color color;
        private float size;

        public event DisplayItemChangedEventHandler PropertyChanged;

        public DisplayItem(Color color, float size)
        {
            this.color = color;
            this.size = size;
        }

        public Color Color
        {
            get { return color; }
            set { if (color != value) { color = value; OnPropertyChanged("Color"); } }
        }

        public float Size
        {
            get { return size; }
            set { if (size != value) { size = value; OnPropertyChanged("Size"); } }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(name);
        }

        /// <summary>Copies other's values; true when anything changed.</summary>
        public virtual bool SetTo(DisplayItem other)
        {
            bool changed = color != other.color || size != other.size;
            color = other.color;
            size = other.size;
            if (changed)
                OnPropertyChanged("");
            return changed;
        }
    }

    /// <summary>A display item with a text.</summary>
    public class DisplayItemWithText : DisplayItem
    {
        private string name;

        public DisplayItemWithText(string name, Color color, float size)
            : base(color, size)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; OnPropertyChanged("Name"); } }
        }

        public override bool SetTo(DisplayItem other)
        {
            DisplayItemWithText t = other as DisplayItemWithText;
            bool textChanged = t != null && t.name != name;
            if (textChanged)
                name = t.name;
            bool changed = base.SetTo(other);
            if (textChanged && !changed)
                OnPropertyChanged("Name");
            return changed || textChanged;
        }
    }
}
