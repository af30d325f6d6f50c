/*
 * Six lock levels from VeryEasy to Impossible, and a door that starts locked until UnlockDoor
 * clears isLocked.
 */
using UnityEngine;

namespace RPGCreationKit.CellsSystem
{
    public enum DoorLockLevel
    {
        VeryEasy,
        Easy,
        Medium,
        Hard,
        VeryHard,
        Impossible
    }

    public class Door : MonoBehaviour
    {
        public DoorLockLevel lockLevel;
        public bool isLocked = true;

        public void UnlockDoor()
        {
            isLocked = false;
        }
    }
}
