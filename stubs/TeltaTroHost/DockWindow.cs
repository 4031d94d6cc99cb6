// Stands in for the host application's API: a dock window, which holds what is set on it.
namespace TeltaTro.MelsaNex.Interop
{
    public enum DockPosition
    {
        DOCKED_LEFT,
        DOCKED_RIGHT,
        DOCKED_TOP,
        DOCKED_BOTTOM,
        FLOATING,
        Left = DOCKED_LEFT
    }

    public class DockWindow
    {
        private bool _floating;
        private int _left, _top, _right, _bottom;
        private DockPosition _dockPosition = DockPosition.DOCKED_LEFT;
        private bool _pinned;
        private int _dockSizeCX, _dockSizeCY;
        private bool _closed;

        public string Title { get; set; }

        public bool Floating
        {
            get { return _floating; }
        }

        public DockPosition DockPosition
        {
            get { return _dockPosition; }
        }

        public bool Pinned
        {
            get { return _pinned; }
        }

        public int DockSizeCX
        {
            get { return _dockSizeCX; }
        }

        public int DockSizeCY
        {
            get { return _dockSizeCY; }
        }

        public bool Closed
        {
            get { return _closed; }
        }

        public void Activate()
        {
            _closed = false;
        }

        public void Close()
        {
            _closed = true;
        }

        public void FloatSize(ref int left, ref int top, ref int right, ref int bottom)
        {
            left = _left;
            top = _top;
            right = _right;
            bottom = _bottom;
        }

        public void Float(int left, int top, int right, int bottom)
        {
            _floating = true;
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        public void Dock(DockPosition position, int cx, int cy)
        {
            _floating = false;
            _dockPosition = position;
            _dockSizeCX = cx;
            _dockSizeCY = cy;
        }

        public void Pin()
        {
            _pinned = true;
        }
    }
}
