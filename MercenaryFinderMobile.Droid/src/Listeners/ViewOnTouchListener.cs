/*
 * Drags an overlay window. On touch down it records the window's position and the raw screen touch
 * point, and on each move it offsets the window by the finger's travel and pushes the new layout
 * to the window manager. Other touch actions are not consumed.
 */
using Android.Views;
using Java.Lang;

namespace MercenaryFinderMobile.Droid.Listeners;

public class ViewOnTouchListener : Java.Lang.Object, View.IOnTouchListener
{
    private readonly IWindowManager _windowManager;
    private readonly WindowManagerLayoutParams _layoutParams;
    private int _initialX, _initialY;
    private float _initialTouchX, _initialTouchY;
    private readonly View _view;

    public ViewOnTouchListener(IWindowManager windowManager, WindowManagerLayoutParams layoutParams, View view)
    {
        _windowManager = windowManager;
        _layoutParams = layoutParams;
        _view = view;
    }

    public bool OnTouch(View v, MotionEvent e)
    {
        switch (e.Action)
        {
            case MotionEventActions.Down:
                _initialX = _layoutParams.X;
                _initialY = _layoutParams.Y;
                _initialTouchX = e.RawX;
                _initialTouchY = e.RawY;
                return true;

            case MotionEventActions.Move:
                var diffX = (int)(e.RawX - _initialTouchX);
                var diffY = (int)(e.RawY - _initialTouchY);
                // X changes opposite to the finger and Y follows it; for example, starting at X
                // 100, Y 200, a move of 30 right and 40 down gives X 70, Y 240.
                _layoutParams.X = _initialX - diffX;
                _layoutParams.Y = _initialY + diffY;
                _windowManager.UpdateViewLayout(_view, _layoutParams);
                return true;
        }

        return false;
    }
}
