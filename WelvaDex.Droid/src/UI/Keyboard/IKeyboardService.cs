/*
 * Raises Show, carrying the keyboard's height, and Hide, for renderers to follow.
 */
using Android.Views;
using System;

namespace WelvaDex.Droid.UI.Keyboard {
  public interface IKeyboardService {
    event EventHandler<KeyboardEventArgs> Show;
    event EventHandler<KeyboardEventArgs> Hide;
    void InvokeShow(int height);
    void InvokeHide();
  }
}
