/*
 * Player state reached through the instance Awake sets: its PlayerInput, a lockpicking flag, and
 * controlsEnabled, which is true until EnableDisableControls changes it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace RPGCreationKit.Player
{
    public class RckPlayer : MonoBehaviour
    {
        public static RckPlayer instance;

        public PlayerInput input;
        public bool isPickingLock;
        public bool controlsEnabled = true;

        private void Awake()
        {
            instance = this;
        }

        public void EnableDisableControls(bool enable)
        {
            controlsEnabled = enable;
        }
    }
}
