/*
 * Runs a lock-picking minigame for a door. StartPicking checks the lock and the player's lockpick,
 * picks a hidden target angle and opens the UI. Update turns the pick from the "Move" input, and
 * Attempt compares the pick's angle with the target. A miss shakes the pick for one second through
 * FixedUpdate, and Update ignores input during that time; a hit unlocks the door, and running out
 * of durability uses up one lockpick item. StopPicking undoes what StartPicking set up, so the two
 * must stay paired.
 */
using RPGCreationKit.CellsSystem;
using RPGCreationKit.Player;
using UnityEngine;

namespace RPGCreationKit
{
    /// <summary>
    /// Handles the picking of locks
    /// </summary>
    public class LockpickingManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; a second manager only logs an error and leaves this pointing at
        /// the first.
        /// </summary>
        public static LockpickingManager instance;

        /// <summary>
        /// Door being picked; set by StartPicking and cleared by StopPicking.
        /// </summary>
        Door curDoor;
        public string LockpickItemID;

        [Space(5f)]
        [Header("Book References")]
        public GameObject backgroundUI;
        public GameObject lockpickingUI;
        public RectTransform PickSprite;

        [Space(5f)]
        [Header("Audio")]
        public AudioSource audioSource;

        [Space(5f)]
        public AudioClip pickAttempt;
        public AudioClip pickBroke;
        public AudioClip pickSuccess;

        private bool isShaking;
        private float shakeTime;

        private bool shouldDisableControls = false;

        /// <summary>
        /// Pick angle in degrees, kept within -90 to 90 by Update.
        /// </summary>
        private float angle;
        private float target;
        /// <summary>
        /// Half-width of the accepted window around target, chosen from the door's lock level.
        /// </summary>
        private float acceptableRange;
        private float direction;

        /// <summary>
        /// Static, so remaining attempts carry over between doors and sessions; StartPicking
        /// refills it to 5 only once it has reached zero.
        /// </summary>
        private static int durability;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogError("Anomaly detected with the singleton pattern of 'LockpickingManager', are you using multiple LockpickingManager?");
            }
        }


        public void StartPicking(Door _door, bool _shouldDisableControls)
        {
            // Impossible locks and a player without the lockpick item return before any state or
            // UI changes.
            if (_door.lockLevel == DoorLockLevel.Impossible) return;
            if (!Inventory.PlayerInventory.HasItem(LockpickItemID)) return;

            shouldDisableControls = _shouldDisableControls;

            curDoor = _door;

            angle = 0;
            // Int overload, so the upper bound is exclusive and target is a whole number from -90
            // to 90, the angles the pick reaches.
            target = UnityEngine.Random.Range(-90, 91);

            if (durability <= 0) durability = 5;

            switch (_door.lockLevel)
            {
                case DoorLockLevel.VeryEasy: acceptableRange = 25; break;
                case DoorLockLevel.Easy: acceptableRange = 20; break;
                case DoorLockLevel.Medium: acceptableRange = 13; break;
                case DoorLockLevel.Hard: acceptableRange = 8; break;
                case DoorLockLevel.VeryHard:
                    acceptableRange = 3; break;
            }

            backgroundUI.SetActive(true);
            // Switching to the "LockpickingUI" action map gives Update the "Move", "Attempt" and
            // "Close" actions it looks up.
            RckPlayer.instance.input.SwitchCurrentActionMap("LockpickingUI");
            lockpickingUI.SetActive(true);
            RckPlayer.instance.isPickingLock = true;
            if (shouldDisableControls) RckPlayer.instance.EnableDisableControls(false);
        }

        void FixedUpdate()
        {
            if (isShaking)
            {
                float diff = Mathf.Abs(angle - target);
                // The shake offset grows with the miss distance as diff / 90 * 10, capped at ±10
                // degrees: a miss by 45 degrees shakes up to ±5, a miss by 9 only ±1.
                PickSprite.rotation = Quaternion.Euler(0, 0, angle + Mathf.Clamp(UnityEngine.Random.Range(-diff, diff) / 90f * 10f, -10, 10));

                shakeTime -= Time.fixedDeltaTime;

                if (shakeTime <= 0) isShaking = false;
            }
        }

        void Update()
        {
            if (!RckPlayer.instance.isPickingLock) return;
            if (isShaking) return;

            // Negated, so right input lowers the Z angle and turns the pick clockwise.
            direction = -RckPlayer.instance.input.currentActionMap.FindAction("Move").ReadValue<Vector2>().x;

            // At full input the pick turns 16 degrees per second, so a sweep from -90 to 90 takes
            // about 11 seconds.
            angle += direction * Time.deltaTime * 16;
            angle = Mathf.Clamp(angle, -90, 90);
            PickSprite.rotation = Quaternion.Euler(0, 0, angle);

            // Attempt is checked first, so if both actions trigger in the same frame Close is
            // ignored.
            if (RckPlayer.instance.input.currentActionMap.FindAction("Attempt").triggered) Attempt();
            else if (RckPlayer.instance.input.currentActionMap.FindAction("Close").triggered) StopPicking();
        }

        void Attempt()
        {
            if (!RckPlayer.instance.isPickingLock) return;
            if (durability <= 0) return;

            // Each attempt costs one point, including the one that succeeds.
            durability -= 1;

            // Strict bounds: with target 40 and Medium's range 13, angles from just above 27 to
            // just below 53 open the door.
            if (angle > target - acceptableRange && angle < target + acceptableRange)
            {
                curDoor.UnlockDoor();
                if (audioSource != null) audioSource.PlayOneShot(pickSuccess);
                StopPicking();
                return;
            }

            // When the last point is spent on a miss, one lockpick is removed and the next
            // StartPicking refills durability.
            if (durability <= 0)
            {
                Inventory.PlayerInventory.RemoveItem(LockpickItemID, 1, true);
                if (audioSource != null) audioSource.PlayOneShot(pickBroke);
                StopPicking();
            }
            else
            {
                isShaking = true;
                shakeTime = 1;
                if (audioSource != null) audioSource.PlayOneShot(pickAttempt);
            }
        }

        public void StopPicking()
        {
            backgroundUI.SetActive(false);
            lockpickingUI.SetActive(false);
            isShaking = false;
            RckPlayer.instance.isPickingLock = false;
            if (shouldDisableControls) RckPlayer.instance.EnableDisableControls(true);

            curDoor = null;
            // Restores the "Player" action map that StartPicking replaced.
            RckPlayer.instance.input.SwitchCurrentActionMap("Player");
        }
    }

}
