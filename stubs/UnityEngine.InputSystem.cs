// Stand-in for the engine's UnityEngine.InputSystem package: action maps whose actions the host
// sets as a device would.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Behaviour
    {
        public List<InputActionMap> actionMaps = new List<InputActionMap>();
        public InputActionMap currentActionMap;

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            currentActionMap = actionMaps.Find(map => map.name == mapNameOrId);
        }
    }

    public class InputActionMap
    {
        public string name;
        public List<InputAction> actions = new List<InputAction>();

        public InputAction FindAction(string actionNameOrId)
        {
            return actions.Find(action => action.name == actionNameOrId);
        }
    }

    public class InputAction
    {
        public string name;
        public object value;
        /// <summary>
        /// A settable field here; Unity's InputAction.triggered is read-only and set by the input
        /// system.
        /// </summary>
        public bool triggered;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return value is TValue read ? read : default;
        }
    }
}
