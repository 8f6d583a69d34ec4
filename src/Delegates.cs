// Delegates by which the login form's dialogs report their new position when they are moved.
using System.Drawing;

namespace SyriNix
{
    public delegate void KeyDelgate(Point keyPoint);

    public delegate void RegDelegate(Point regPoint);
}
