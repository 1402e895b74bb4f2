/*
 * Mobile WebGL input stubs: registration returns 0 and focus-out does nothing; neither callback
 * gets invoked.
 */
using UnityEngine;

namespace WebGLSupport
{
    class WebGLInputMobilePlugin
    {
        public static int WebGLInputMobileRegister(System.Action<int> OnTouchEnd)
        {
            return 0;
        }

        public static void WebGLInputMobileOnFocusOut(int id, System.Action<int> OnFocusOut)
        {
        }
    }
}
