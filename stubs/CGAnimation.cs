// Stand-in for the maker's CG.Animation control: a plain control that keeps its settings and plays nothing.
using System.Windows.Forms;

namespace CG.Animation
{
    public class CGAnimation : Control
    {
        public bool AutoPlay { get; set; }

        public string FileName { get; set; }
    }
}
