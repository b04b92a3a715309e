// Stand-in for the touch controls package (TouchControlsKit): on-screen buttons are fed by the host
// (HostPress / HostRelease) instead of touches. A press shows as Down during the next frame, Press
// while held, and Up during the frame after the release (at least one frame after the Down). Axes
// (joystick, touchpad) hold the values the host last set with HostSetAxes until it sets others; for
// a touchpad they are the per-frame drag delta, so the host sets them back to zero when the drag
// stops. A controller disabled with SetControllerEnable reports no actions and zero axes.
// TCKTouchpad is the touchpad component the HUD references.
using System.Collections.Generic;
using UnityEngine;

namespace TouchControlsKit
{
    public enum EActionEvent
    {
        Down,
        Press,
        Up
    }

    public enum EAxisType
    {
        Horizontal,
        Vertical
    }

    public static class TCKInput
    {
        private class ActionState
        {
            public int downFrame = -1;
            public int upFrame = -1;
            public bool held;
        }

        private static readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();
        private static readonly Dictionary<string, Vector2> axes = new Dictionary<string, Vector2>();
        private static readonly Dictionary<string, bool> enabledControllers = new Dictionary<string, bool>();

        // Frames run so far; input fed now first shows in the next frame.
        private static int Frame
        {
            get { return Time.frameCount; }
        }

        public static bool GetAction(string actionName, EActionEvent actionEvent)
        {
            if (!GetControllerEnable(actionName))
            {
                return false;
            }
            ActionState state;
            if (!actions.TryGetValue(actionName, out state) || state.downFrame < 0)
            {
                return false;
            }
            int frame = Frame;
            switch (actionEvent)
            {
                case EActionEvent.Down:
                    return frame == state.downFrame;
                case EActionEvent.Up:
                    return frame == state.upFrame;
                case EActionEvent.Press:
                    return frame >= state.downFrame && (state.upFrame < state.downFrame || frame < state.upFrame);
            }
            return false;
        }

        public static float GetAxis(string controllerName, EAxisType axisType)
        {
            Vector2 value;
            if (!GetControllerEnable(controllerName) || !axes.TryGetValue(controllerName, out value))
            {
                return 0f;
            }
            return axisType == EAxisType.Horizontal ? value.x : value.y;
        }

        public static void SetControllerEnable(string controllerName, bool state)
        {
            enabledControllers[controllerName] = state;
        }

        /// <summary>Controllers are enabled until SetControllerEnable turns them off.</summary>
        public static bool GetControllerEnable(string controllerName)
        {
            bool state;
            return !enabledControllers.TryGetValue(controllerName, out state) || state;
        }

        // ---- host side: feeding the buttons ----

        /// <summary>Presses the button; ignored while it is already held.</summary>
        public static void HostPress(string actionName)
        {
            ActionState state;
            if (!actions.TryGetValue(actionName, out state))
            {
                state = new ActionState();
                actions[actionName] = state;
            }
            if (state.held)
            {
                return;
            }
            state.held = true;
            state.downFrame = Frame + 1;
            state.upFrame = -1;
        }

        /// <summary>Releases the button; ignored unless it is held.</summary>
        public static void HostRelease(string actionName)
        {
            ActionState state;
            if (!actions.TryGetValue(actionName, out state) || !state.held)
            {
                return;
            }
            state.held = false;
            state.upFrame = Mathf.Max(Frame + 1, state.downFrame + 1);
        }

        /// <summary>Sets a joystick's or touchpad's axes (x right, y up/forward).</summary>
        public static void HostSetAxes(string controllerName, float x, float y)
        {
            axes[controllerName] = new Vector2(x, y);
        }

        internal static void ResetState()
        {
            actions.Clear();
            axes.Clear();
            enabledControllers.Clear();
        }
    }

    public class TCKTouchpad : MonoBehaviour
    {
    }
}
